using UnityEngine;

/// <summary>
/// The screen overlay of the slow-motion boost. It stays active while hidden, so that
/// SlowMotionPowerUp finds it again by name instead of making another.
/// </summary>
public class SlowMotionOverlay : MonoBehaviour
{
	public void Activate()
	{
		SetVisible(true);
	}

	public void DeActivate()
	{
		SetVisible(false);
	}

	void SetVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
	}
}
