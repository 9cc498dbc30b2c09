using UnityEngine;

/// <summary>
/// Marker component: MovingElementParent only animates children carrying it.
/// </summary>
[AddComponentMenu("Fail Plane/Movable element")]
public class MovableElement : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
