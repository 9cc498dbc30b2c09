/*
 * Animates an intro scene. The plane bobs vertically around its starting height, and three sky
 * materials scroll horizontally at rates scaled from one base speed.
 */
using UnityEngine;

public class IntroCamera : MonoBehaviour {
	
	public GameObject Sky0;
	public GameObject Sky1;
	public GameObject Sky2;
	public GameObject plane;
	
	public Material sky0_material;
	public Material sky1_material;
	public Material sky2_material;
	public float skySpeed;
	public float sky1Speed;
	public float sky2Speed;
	
	public float planeAmplitude;
	public float planeSpeed;
	private float planeOriginalY;
	
	void Start () {
		planeOriginalY = plane.transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		float sky = Time.time * skySpeed;
		
		// Plane Poetry
		Vector3 newPlanePos = plane.transform.position;
		// planeAmplitude is the full peak-to-peak height; an amplitude of 2 moves y between -1 and
		// +1 of the start.
		newPlanePos.y = planeOriginalY + planeAmplitude * 0.5f * Mathf.Sin(Time.time * planeSpeed);
		plane.transform.position = newPlanePos;
		
		// Sky Poetry		
		sky0_material.mainTextureOffset = new Vector2(sky, 0.0f);
		// sky1Speed and sky2Speed multiply the base offset, giving parallax layers.
		sky1_material.mainTextureOffset = new Vector2(sky * sky1Speed, 0.0f);
		sky2_material.mainTextureOffset = new Vector2(sky * sky2Speed, 0.0f);
	}
}
