using UnityEngine;

/// <summary>
/// A trigger zone that pushes each rigidbody inside it, on every physics step, with windForce along
/// the angle windDirection.
/// </summary>
public class Wind : MonoBehaviour {
	public float windDirection;
	public float windForce;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerStay2D (Collider2D coll) {

		Utils.DebugLog("collision stay");
		if (coll.attachedRigidbody != null) {
			Vector3 direction = GetWindDirection();
			coll.attachedRigidbody.AddForce(new Vector2(direction.x, direction.y) * windForce);
		}
	}

	Vector3 GetWindDirection () {

		// windDirection is in degrees about z; rotating the unit +x vector by 90 gives (0,1,0), so
		// the force always has magnitude windForce.
		Quaternion rotation = Quaternion.Euler(0, 0, windDirection);
		return rotation * new Vector3(1, 0, 0);
	}
}
