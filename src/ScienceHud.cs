/*
 * Drives the HUD gauges each frame from the plane named Cplane. The velocity marker's height
 * follows the plane's speed, the throttle bar's height scale follows the controller's audio pitch,
 * and the altitude marker follows the plane's world height. A beam's rotation matches the plane's
 * z angle.
 */
using UnityEngine;

public class ScienceHud : MonoBehaviour 
{
    public GameObject mainBeam;
    public GameObject Cplane;
    public GameObject velocity;
    public GameObject throttle;
    public GameObject altiTude;
    public FlyController flyCont;
    public Vector3 cplaneEuler;


    private Vector3 VelocityMeter;
    private Vector3 throttleMeter = new Vector3(1.0f, 1.0f, 1.0f);
    private Vector3 altitudeMeter = new Vector3(0.0f, 0.0f, 0.0f);
	
    void Start() 
    {
        Cplane = GameObject.Find("Cplane").gameObject;
        flyCont = Cplane.GetComponent<FlyController>();
        VelocityMeter = velocity.transform.localPosition;
    }
	
    void Update() 
    {
        Velocity();
        Throttle();
        Altitude();

        

        cplaneEuler.z = Cplane.transform.localEulerAngles.z;
        mainBeam.transform.eulerAngles = cplaneEuler;
    }

    private void Altitude()
    {
        // Example: a plane at height 10 places the marker at 0.43.
        altitudeMeter.y = Cplane.transform.position.y * 0.043f;
        altiTude.transform.localPosition = altitudeMeter;
    }

    private void Throttle()
    {
        // Example: a pitch of 1.5 gives a scale of 0, and a pitch of 2 gives 8.8.
        throttleMeter.y = (flyCont.audioPitch - 1.5f) * 17.6f;
        throttle.transform.localScale = throttleMeter;
    }

    private void Velocity()
    {
        VelocityMeter.y = flyCont.rigidbody2D.velocity.magnitude * 0.4f;
        velocity.transform.localPosition = VelocityMeter;
    }
}
