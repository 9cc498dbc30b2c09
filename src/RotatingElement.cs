/*
 * Spins the object about z, one full turn every animationtime seconds, and clockwise when set.
 */
using UnityEngine;

public class RotatingElement : MonoBehaviour {

	public float animationtime;
	public bool clockwise;
	
	private Transform cachedTransform;
	private float t;
	private float degreesPerSecond;
	
	void Start () {
		cachedTransform = gameObject.transform;
		t = 0;
		degreesPerSecond = clockwise ? -360 : 360;
		degreesPerSecond /= animationtime;
	}
	
	void Update () {
	
		t += Time.deltaTime;
		
		// The angle comes from the total elapsed time; for example, animationtime 2 gives 180
		// degrees per second.
		cachedTransform.rotation = Quaternion.Euler(new Vector3(0,0, ((degreesPerSecond * t ) ) ));
	}
}
