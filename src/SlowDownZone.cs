using UnityEngine;

/// <summary>
/// A trigger area of a stage that slows the game while the plane is inside it. SlowMotionPowerUp
/// switches the zones off while its own slow motion runs.
/// </summary>
public class SlowDownZone : MonoBehaviour
{
	public bool zoneEnabled = true;
	public float timeScale = 0.6f;

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (zoneEnabled && coll.GetComponent<FlyController>() != null)
		{
			Time.timeScale = timeScale;
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		if (zoneEnabled && coll.GetComponent<FlyController>() != null)
		{
			Time.timeScale = 1f;
		}
	}
}
