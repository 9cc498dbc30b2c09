/*
 * Flies a 2D physics plane and follows it with the camera. Each fixed step eases the camera,
 * blends angle overlay sprites and, once flying, applies motor thrust while the mouse is held, or
 * raises gravity and lets drag grow with speed when it is released; a combined gravity, drag and
 * lift force then goes in at the wing point. Hitting an untagged collider freezes the body,
 * parents it to the obstacle, leaves a wreck copy and sets hit. A safezone hit stores a new
 * checkpoint, and after a crash a fresh press runs loadCheckPoint and then startFlying. The flags
 * startTap, hit, startAcceleration and stopAcceleration carry this state between steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestingFlyController : MonoBehaviour {
	public ParticleSystem clickSmoke;
	public Vector3 checkpointStartPos;
	private Vector2 localLift;
	private Vector3 drag;
	private Vector3 lift;
	private Vector3 gravity;
	private float motorAudioLoopTime = 0.1f;
	private float motorVolume = 0.25f;
	private float gravityAmount = 20f;
	/// <summary>
	/// Squared speed clamped to 10, so lift and drag stop growing above a speed of about 3.16
	/// (speed 2 gives 4; speed 5 gives 25, clamped to 10).
	/// </summary>
	private float magnitudeCapSquared;
	private float magnitudeCap;
    private float audioPitch = 1.5f;

    public bool hit = false;
    private bool m_tapReleased;
	public GameObject StartPos;
	public GameObject airplane_0, airplane_45, airplane_90, airplane_135, airplane_180, airplane_225, airplane_270, airplane_315, propeller, crashSoundEmitter, mainCamera, wingLiftPosition, MotorForcePosition;
    private float lastCollisionTime;

    /// <summary>
    /// Pushes a plane lying on a safezone back over; it is applied at the motor point so it adds
    /// torque as well as lift.
    /// </summary>
    private static Vector2 sm_flipForce = new Vector2(350f, 600f);
    /// <summary>
    /// Upper bound on wreck copies kept in crashedPlanes; the oldest is destroyed first.
    /// </summary>
    private const int maxCrashedPlanes = 100;
	/// <summary>
	/// startTap stays true until startFlying and blocks the whole flight block; startAcceleration
	/// and stopAcceleration make the press and release setup each run once per change of button
	/// state.
	/// </summary>
	private bool startTap = true, stopAcceleration = true, startAcceleration = true;
    private Queue<GameObject> crashedPlanes;
    private GameObject[] PixelTrailArray;
    private float waitTrailTime = 0.05f;
    private Color Alpha0 = new Color(1, 1, 1, 0);
    private safezone lastCheckpoint;
    /// <summary>
    /// Counts down only while resting on a safezone and not upright; FixedUpdate resets it to 2
    /// whenever the plane moves.
    /// </summary>
    private float upsideDownTimer = 5f;
    public GameObject FrontCollider;
    private RENROREX.Signals.BubbleSignal signal;
    void Start () {
        crashedPlanes = new Queue<GameObject>();
        // Spawn point sits 7 units lower in z than StartPos.
        checkpointStartPos = new Vector3(StartPos.transform.position.x, StartPos.transform.position.y, StartPos.transform.position.z - 7);
        transform.position = checkpointStartPos;
        signal = new RENROREX.Signals.BubbleSignal(transform);
        startFlying();
	}

	void FixedUpdate () 
	{
		CameraMovement();
		LightingUpdate();

        // Keeps the upright countdown from building up unless the plane is nearly still (speed at
        // most 0.1).
        if (rigidbody2D.velocity.magnitude > 0.1f)
        {
            upsideDownTimer = 2f;
        }

        if (!startTap)
		{
			// After a crash, a new press reloads the checkpoint and resumes at once in the same
			// step; a press held through the crash does not count.
			if(hit && Input.GetMouseButton(0) && m_tapReleased)
			{
                loadCheckPoint();
				startFlying();
			}
			// Stored after the reload check, so a press only counts if the button was up on the
			// step before.
			m_tapReleased = !Input.GetMouseButton(0);
			if (!hit)
			{
                waitTrailTime -= Time.fixedDeltaTime;
			    if (waitTrailTime <= 0.0f)
			    {
			        waitTrailTime = 0.05f;
			    }

			    if (Input.GetMouseButton(0))
			    {
			        // First step of a press: gravity drops to 10, drag jumps to 6, and smoke and
			        // the propeller animation start.
			        if (startAcceleration)
			        {
			            motorVolume = 0.25f;
			            gravityAmount = 10f;
			            rigidbody2D.drag = 6f;
			            clickSmoke.enableEmission = true;
			            AnimateRudder ();
			            startAcceleration = false;
			            stopAcceleration = true;
			        }
			        motorAudioLoopTime -= Time.deltaTime;

			        // Restarts the motor clip every 0.05 s while the button is held.
			        if (motorAudioLoopTime <= 0)
			        {
			            audio.Play();
			            motorAudioLoopTime = 0.05f;
			        }

			        // Pitch rises 1 per second up to about 2.75 and also scales the upward thrust:
			        // at 1.5 the motor force is up*3 + right*100, and at 2.75 it is up*5.5 +
			        // right*100.
			        if (audioPitch < 2.75f)
			        {
			            audioPitch += Time.deltaTime;
			        }

                    Vector2 motorForce = transform.up * 2f * audioPitch + transform.right * 100;
                   
                    rigidbody2D.AddForceAtPosition(motorForce, new Vector2(MotorForcePosition.transform.position.x, MotorForcePosition.transform.position.y));
                }
                else
			    {
			        if (stopAcceleration == true)
			        {
			            clickSmoke.enableEmission = false;
			            rigidbody2D.drag = 0f;
			            StopRudder();
			            stopAcceleration = false;
			            startAcceleration = true;
			        }

			        // After release gravity climbs 20 per second toward 40, so from 10 it takes
			        // about 1.5 s.
			        if (gravityAmount < 40f)
			        {
			            gravityAmount += Time.deltaTime * 20f;
			        }

			        if (audioPitch > 1.5f)
			        {
			            audioPitch -= Time.deltaTime;
			        }

			        if (motorVolume >= 0)
			        {
			            motorVolume -= Time.deltaTime;
			        }

			        // Speed-based drag is (speed - 20) / 5: speed 25 gives 1 and speed 30 gives 2.
			        // It only updates while drag is at most 2, so a higher value stays until the
			        // next press sets 6.
			        if (rigidbody2D.velocity.magnitude >= 20f && rigidbody2D.drag <= 2f)
			        {
			            if (((rigidbody2D.velocity.magnitude - 20f) / 5f) >= 0f)
			            {
                            rigidbody2D.drag = ((rigidbody2D.velocity.magnitude - 20f)/5f);
			            }
			           
                    }
			    }

			    audio.pitch = audioPitch;
			    audio.volume = motorVolume;

			    magnitudeCap = rigidbody2D.velocity.magnitude;
			    magnitudeCapSquared = rigidbody2D.velocity.sqrMagnitude;
			    if (magnitudeCapSquared > 10)
			    {
			        magnitudeCapSquared = 10;
			    }


			    if (magnitudeCap > 10)
			    {
			        magnitudeCap = 10;
			    }

			    // Drag opposes the nose direction with size sq/4 and lift runs along the plane's
			    // up with size sq*1.2; at the cap these are 2.5 and 12 against gravity of 10 to
			    // 40.
			    drag = transform.right * -1 * magnitudeCapSquared/4;
			    if (drag.x <= 0)
			    {
			        drag = transform.right * -1 * magnitudeCapSquared / 4;
			    }

                lift = (transform.up * magnitudeCapSquared * 1.2f);

                gravity = new Vector3(0, gravityAmount*-1, 0);

			    // Summing Vector3 values into a Vector2 drops z. The force acts at the wing point,
			    // so an offset from the centre of mass also turns the plane.
			    localLift = gravity + drag + lift;

			    rigidbody2D.AddForceAtPosition(localLift, new Vector2(wingLiftPosition.transform.position.x, wingLiftPosition.transform.position.y));
			}
		}
	}

	private void CameraMovement()
	{
        // Moves the camera 10% of the way each step toward a point 3 units ahead of the plane at z
        // = -20.
        mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, new Vector3(transform.position.x + 3, transform.position.y, -20), 0.1f);
    }

	private void DrawTrail()
	{

	}

	/// <summary>
	/// Turns physics back on; clearing startTap lets FixedUpdate run the flight block.
	/// </summary>
	public void startFlying()
	{
		rigidbody2D.isKinematic = false;
		startTap = false;
	}

	public void ResetCheckpoint()
	{
		// Uses StartPos exactly, without the z offset that Start applies.
		checkpointStartPos = StartPos.transform.position;
	}

	/// <summary>
	/// Run from FixedUpdate just before startFlying, which clears the isKinematic and startTap set
	/// here in the same step.
	/// </summary>
	private void loadCheckPoint()
	{
		hit = false;
		startTap = true;
		transform.position = new Vector3(checkpointStartPos.x, checkpointStartPos.y, checkpointStartPos.z - 5);
		transform.rotation = Quaternion.identity;
		rigidbody2D.isKinematic = true;
        rigidbody2D.WakeUp();

        // PlaneHit parents the plane to the obstacle it hit, so this detaches it before it flies
        // again.
        if (transform.parent != null)
        {
            transform.parent = null;
        }

        // The camera jumps to z = -40 and then eases back to -20 through CameraMovement.
        mainCamera.transform.position = new Vector3(transform.position.x + 3, transform.position.y, -40);

        LightingReset();
        signal.Dispatch<RestartFromCheckpoint>(new RestartFromCheckpoint(UIController.MenuState.Ingame));
    }

	private void AnimateRudder()
	{
		propeller.GetComponent<tk2dSpriteAnimator>().Play();
	}

	private void StopRudder()
	{
		propeller.GetComponent<tk2dSpriteAnimator>().Stop();
	}

	private void LightingReset()
	{
		// airplane_0 is never changed, so it stays the base sprite while the other overlays are
		// hidden.
		airplane_45.GetComponent<SpriteRenderer>().color = Alpha0;
		airplane_90.GetComponent<SpriteRenderer>().color = Alpha0;
		airplane_135.GetComponent<SpriteRenderer>().color = Alpha0;
		airplane_180.GetComponent<SpriteRenderer>().color = Alpha0;
		airplane_225.GetComponent<SpriteRenderer>().color = Alpha0;
		airplane_270.GetComponent<SpriteRenderer>().color = Alpha0;
		airplane_315.GetComponent<SpriteRenderer>().color = Alpha0;
	}

	private void LightingUpdate()
	{
		float alpha = 0f;

		// eulerAngles.z lies in [0, 360). Each 45-degree band shows the lower overlay fully and
		// fades in the next: at 60 degrees, airplane_45 is opaque and airplane_90 has alpha (60 -
		// 45) / 45 = 0.33. An exact boundary such as 45 matches two bands, and the later band wins
		// because it runs second.
		if (transform.eulerAngles.z >= 0)
		{
			if (transform.eulerAngles.z <= 45)
			{
				alpha = (transform.eulerAngles.z)/45;
				airplane_45.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
				airplane_90.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
			}
		}
		if (transform.eulerAngles.z >= 45f)
		{
			if (transform.eulerAngles.z <= 90)
			{
				alpha = (transform.eulerAngles.z - 45) / 45;
				airplane_45.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				airplane_90.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
				airplane_135.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
		}
		if (transform.eulerAngles.z >= 90)
		{
			if (transform.eulerAngles.z <= 135)
			{
				alpha = (transform.eulerAngles.z - 90) / 45;
				airplane_45.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				airplane_90.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				airplane_135.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
				airplane_180.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
		}
		if (transform.eulerAngles.z >= 135)
		{
			if (transform.eulerAngles.z <= 180)
			{
				alpha = (transform.eulerAngles.z - 135) / 45;
				airplane_90.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				airplane_135.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				airplane_180.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
				airplane_225.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
		}
		if (transform.eulerAngles.z >= 180)
		{
			if (transform.eulerAngles.z <= 225)
			{
				alpha = (transform.eulerAngles.z - 180) / 45;
				airplane_135.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				airplane_180.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				airplane_225.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
				airplane_270.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
		}
		if (transform.eulerAngles.z >= 225)
		{
			if (transform.eulerAngles.z <= 270)
			{
				alpha = (transform.eulerAngles.z - 225) / 45;
				airplane_180.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				airplane_225.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				airplane_270.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
				airplane_315.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
		}
		if (transform.eulerAngles.z >= 270)
		{
			if (transform.eulerAngles.z <= 315)
			{
				alpha = (transform.eulerAngles.z - 270) / 45;
				airplane_225.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				airplane_270.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				airplane_315.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			}
		}
		// The last band fades airplane_315 out toward the base sprite: at 330 degrees alpha is
		// 1/3, so the overlay shows at 2/3.
		if (transform.eulerAngles.z >= 315)
		{
			if (transform.eulerAngles.z <= 359)
			{
				alpha = (transform.eulerAngles.z - 315) / 45;
				airplane_270.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				airplane_315.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - alpha);
			}
		}
        if (transform.rotation.z >= 360.1f)
        {
            transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
        }
    }

    private void CreateCrashedPlane() {
        // Loads the wreck prefab by name from Resources on every crash.
        GameObject crashedPlane = Instantiate(Resources.Load("AirplaneCrashed"), transform.position, transform.rotation) as GameObject;
        // Evicting down to 99 before enqueueing keeps at most 100 wrecks, the new one included.
        while (crashedPlanes.Count >= maxCrashedPlanes) {
            Destroy(crashedPlanes.Dequeue());
        }
        crashedPlanes.Enqueue(crashedPlane);
    }

    /// <summary>
    /// Stops and freezes the body and ties it to the obstacle so it moves with it. Resetting the
    /// acceleration flags makes the next press run the start-of-press setup again.
    /// </summary>
    private void PlaneHit(Collision2D coll) {
        audioPitch = 1.5f;
        iTween.ShakePosition(mainCamera.gameObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.2f));
        rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.isKinematic = true;
        CreateCrashedPlane();
        transform.parent = coll.transform;
        audio.Stop();
        clickSmoke.enableEmission = false;
        StopRudder();
        stopAcceleration = false;
        startAcceleration = true;
        crashSoundEmitter.GetComponent<AudioSource>().Play ();
    }

    private void ShootCheckRay(Vector3 checkDirection) {
        // Casts from 1 unit to the right of the plane and applies the flip force only if a
        // safezone is within 1 unit.
        RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x + 1f, transform.position.y), checkDirection);
        if (hit.collider.tag == "safezone") {
            if (Vector2.Distance(new Vector2(transform.position.x + 1f, transform.position.y), hit.point) <= 1f) {
                rigidbody2D.AddForceAtPosition(sm_flipForce, new Vector2(MotorForcePosition.transform.position.x, MotorForcePosition.transform.position.y));
            }
        }
    }

    void OnCollisionStay2D(Collision2D coll) {
        if (!rigidbody2D.isKinematic) {
            if (rigidbody2D.velocity.magnitude <= 0.1f) {
                if (coll.collider.tag == "safezone") {
                    // CeilToInt(up.y) is 1 for any up.y in (0, 1], so only a plane with its up
                    // axis level or pointing down counts as upside down.
                    if (Mathf.CeilToInt(transform.up.y) != 1) {
                        upsideDownTimer -= Time.deltaTime;
                        if (upsideDownTimer <= 0f) {
                            rigidbody2D.AddForceAtPosition(sm_flipForce, new Vector2(MotorForcePosition.transform.position.x, MotorForcePosition.transform.position.y));
                            upsideDownTimer = 2f;
                        }
                    }
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
	{
		// Untagged colliders count as obstacles; the hit guard stops repeat crashes until
		// loadCheckPoint clears it.
		if(coll.collider.tag == "Untagged")
		{
			if(!hit)
			{
				PlaneHit(coll);
				hit = true;
            }
        }else if (coll.collider.tag == "safezone") 
        {
            // A 1-second debounce. The safezone component is on the collider's parent, and the new
            // spawn point is that zone's child StartPos, which loadCheckPoint then offsets by -5
            // in z.
            if (lastCollisionTime + 1f < Time.time) {
                safezone zone = coll.collider.gameObject.transform.parent.GetComponent<safezone>();
                zone.CheckpointReached();
                checkpointStartPos = zone.transform.FindChild("StartPos").transform.position;
                lastCheckpoint = zone;
                lastCollisionTime = Time.time;
            }
        }
    }
}
