/*
 * Flies a player plane under Unity 2D physics. Each fixed step it moves the camera, cross-fades
 * rotated overlay sprites, and once flying applies a gravity, drag and lift force, plus a motor
 * force while the mouse button is held. Collisions decide between a crash, a rubber-plane bounce,
 * a checkpoint landing, a buy-menu prompt and the stage finish, and checkpoint landings save
 * progress to HPlayerPrefs. Stage events arrive through Listen and the plane broadcasts its own
 * through a BubbleSignal. The flags startTap, hit, IsFlying and lastCheckpointReached gate the
 * flight loop, and loadCheckPoint must place the plane, kinematic, before startFlying turns
 * physics back on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using RENROREX.Signals;
using System;
using ThinksquirrelSoftware.Phys2D;

public class FlyController : MonoBehaviour, IChainListener {
    /// <summary>
    /// Seconds the plane must rest on a safezone while not upright before a flip force is applied;
    /// upsideDownTimer is also reset to this whenever speed is above 0.2.
    /// </summary>
    const float UPSIDEDOWN_TIMER = 0.3f;
    /// <summary>
    /// Most wrecks kept in crashedPlanes; CreateCrashedPlane destroys the oldest ones beyond this.
    /// </summary>
    const int maxCrashedPlanes = 100;

    public GameObject rubberPlaneHitEffect;
    public GameObject airplanerotate;
    /// <summary>
    /// True while the rubber-plane blink runs; the collision handlers ignore hits while it is set.
    /// </summary>
    bool flickerPlane = false;
    public ParticleSystem clickSmoke;
    public Vector3 checkpointStartPos;

    Vector2 localLift;
    Vector3 drag;
    Vector3 lift;
    Vector3 gravity;
    Vector3 planePosition;

    /// <summary>
    /// magnitudeCap is the raw speed, read by CameraMovement on the next step; magnitudeCapSquared
    /// is the squared speed, clamped to 10 before use in drag and lift.
    /// </summary>
    float magnitudeCapSquared, magnitudeCap;

    public bool IsFlying { get; private set; }
    public bool hit = false;

    GameObject StartPos;
    public GameObject airplane_0;
    public GameObject airplane_45;
    public GameObject airplane_90;
    public GameObject airplane_135;
    public GameObject airplane_180;
    public GameObject airplane_225;
    public GameObject airplane_270;
    public GameObject airplane_315;

    public GameObject propeller;

    public AudioSource crashSoundEmitter;

    public Camera mainCamera;
    /// <summary>
    /// Camera interpolation rate: reset to 5, eased toward 13 while speed is above 30.
    /// </summary>
    float catchUp = 0;
    public GameObject wingLiftPosition;
    public GameObject MotorForcePosition;

    public IngameShop m_ingameShop;
    /// <summary>
    /// Set once a buy menu is dispatched, so collision-stay frames do not reopen it; cleared when
    /// the player presses to accelerate.
    /// </summary>
    bool m_shopScreenOpened = false;

    /// <summary>
    /// Time of the last SafezoneHit; landings within one second of it are ignored.
    /// </summary>
    private float lastCollisionTime = 0f;
    Vector3 LastPos;
    Vector3 CurrentPos;
    /// <summary>
    /// Parent at Start; a crash reparents the plane to what it hit, and this is restored on reload
    /// and on NewStageLoaded.
    /// </summary>
    Transform m_mainParent;

    /// <summary>
    /// Pool of 200 trail sprites used as a ring buffer by DrawTrail through PixelArrayCounter.
    /// </summary>
    GameObject[] PixelTrailArray;
    int PixelArrayCounter = 0;

    /// <summary>
    /// Any safezone last handled by SafezoneHit, including one that refused the landing;
    /// SaveLevelProgress stores its number.
    /// </summary>
    safezone lastLandedCheckpoint;
    /// <summary>
    /// Checkpoint whose start position is in use; null until the first accepted landing or loaded
    /// save.
    /// </summary>
    safezone lastCheckpoint = null;

    /// <summary>
    /// Total distance at the current checkpoint's start, handed to Statistics on every reload.
    /// </summary>
    float lastDistance = 0;
    /// <summary>
    /// Distance computed on landing at a checkpoint that refused the landing; adopted as
    /// lastDistance when a CheckpointBought message arrives.
    /// </summary>
    float lastDistanceIfBought = 0;

    BubbleSignal _planeSignal;

    /// <summary>
    /// Blink timing: the sprite is hidden while flickerTime is below 0.015, and each time it runs
    /// out it restarts at 0.045 and howManyTimes drops by one.
    /// </summary>
    float flickerTime = 0.15f;
    int howManyTimes = 10;

    float motorAudioLoopTime = 0.1f;
    float motorVolume = 0.25f;
    /// <summary>
    /// Downward force on the wings: 10 while throttling, rising by 20 per second up to 40 after
    /// release.
    /// </summary>
    float gravityAmount = 20;
    public float audioPitch = 1.5f;
    /// <summary>
    /// True until startFlying and again after loadCheckPoint; while true the flight loop is
    /// skipped.
    /// </summary>
    bool startTap = true;
    /// <summary>
    /// Edge flags so the press and release setups each run once per transition rather than every
    /// step.
    /// </summary>
    bool stopAcceleration = true;
    bool startAcceleration = true;
    Vector3 cameraFollowPos = new Vector3(0, 0, -20);
    /// <summary>
    /// Interval in seconds between trail segments.
    /// </summary>
    float waitTrailTime = 0.05f;

    GameObject crashPlanePrefab;
    Queue<GameObject> crashedPlanes;

    SpriteRenderer color_45, color_90, color_135, color_180, color_225, color_270, color_315;
    Color Alpha0 = new Color(1, 1, 1, 0);
    /// <summary>
    /// Scratch vector reused to build the gravity force without allocating.
    /// </summary>
    Vector3 positionPH;

    float upsideDownTimer = UPSIDEDOWN_TIMER;
    bool lastCheckpointReached = false;
    /// <summary>
    /// Seconds spent resting after the final checkpoint; FinishCondition fires once this exceeds
    /// 0.5.
    /// </summary>
    float lastCheckpointTimer = 0;

    Vector2 safezoneRayPosition;
    Color planeAlpha = new Color(1, 1, 1, 0);

	/// <summary>
	/// Loads the wreck prefab, keeps the plane across scene loads, creates the signal, pre-spawns
	/// 200 hidden trail pixels and caches the seven overlay renderers that LightingUpdate fades.
	/// </summary>
	void Start () 
    {
        crashedPlanes = new Queue<GameObject>();
        crashPlanePrefab = Resources.Load("AirplaneCrashed") as GameObject;

        // Because the plane survives stage loads, stage changes reach it as Listen messages and
        // its rigidbody is re-registered with each new stage's zones.
        DontDestroyOnLoad(gameObject);
        _planeSignal = new BubbleSignal(transform);
        m_mainParent = transform.parent;
        LastPos = transform.position;
        CurrentPos = transform.position;
        PixelTrailArray = new GameObject[200];

        UnityEngine.Object currentTrailPrefab = Resources.Load("PlaneTrailPixel");

        for (int i = 0; i < PixelTrailArray.Length; i++)
        {
            // Pixels start 5 units behind the plane and hidden; DrawTrail positions them and
            // PixelFader shows them.
            PixelTrailArray[i] = Instantiate(currentTrailPrefab, new Vector3(transform.position.x, transform.position.y, transform.position.z + 5), new Quaternion(0, 0, 0, 0)) as GameObject;
            PixelTrailArray[i].renderer.enabled = false;
        }

        color_45 = airplane_45.GetComponent<SpriteRenderer>();
        color_90 = airplane_90.GetComponent<SpriteRenderer>();
        color_135 = airplane_135.GetComponent<SpriteRenderer>();
        color_180 = airplane_180.GetComponent<SpriteRenderer>();
        color_225 = airplane_225.GetComponent<SpriteRenderer>();
        color_270 = airplane_270.GetComponent<SpriteRenderer>();
        color_315 = airplane_315.GetComponent<SpriteRenderer>();

        IsFlying = false;
	}

    /// <summary>
    /// Destroys every stored wreck; used on a full StageReset.
    /// </summary>
    private void ResetCrashedPlanes() {
        while (crashedPlanes.Count > 0) {
            Destroy(crashedPlanes.Dequeue());
        }
    }

    /// <summary>
    /// Leaves a wreck at the plane's position with z 5 and the same rotation, parented to the hit
    /// object so it moves with it.
    /// </summary>
    private void CreateCrashedPlane(Transform parent) {
        GameObject newCrashedPlane = Instantiate(crashPlanePrefab) as GameObject;
        var crashedPos = transform.position;
        crashedPos.z = 5;
        newCrashedPlane.transform.position = crashedPos;
        newCrashedPlane.transform.rotation = transform.rotation;
        newCrashedPlane.transform.parent = parent;
        newCrashedPlane.SetActive(true);

        // Evicts the oldest wrecks first; with 100 queued, one is destroyed and the queue is back
        // at 100 after the enqueue.
        while (crashedPlanes.Count >= maxCrashedPlanes) {
            Destroy(crashedPlanes.Dequeue());
        }
        crashedPlanes.Enqueue(newCrashedPlane);
    }

	/// <summary>
	/// Camera and lighting run even when paused; the pause then returns early, and the flight
	/// forces below run only after startFlying and before a crash.
	/// </summary>
	void FixedUpdate () {
        CameraMovement(magnitudeCap);
        LightingUpdate();

        if (flickerPlane)
        {
            // Blink trace: the first cycle starts at 0.15, then nine cycles of 0.045 seconds, each
            // visible for 0.03 and hidden for 0.015, about 0.56 seconds in all.
            if (howManyTimes > 0)
            {
                flickerTime -= Time.fixedDeltaTime;
                if (flickerTime < 0.015f)
                {
                        airplanerotate.SetActive(false);
                }
                else
                {
                        airplanerotate.SetActive(true);
                }
                if (flickerTime < 0)
                {
                    howManyTimes--;
                    flickerTime = 0.045f;
                }
            }
            else
            {
                    // Blink done: the sprite is shown again and the count is restored for the next
                    // hit.
                    airplanerotate.SetActive(true);
                flickerPlane = false;
                howManyTimes = 10;
            }
        }

        // While the shop or a non-ingame menu is shown, velocity is zeroed every step and no
        // forces are applied.
        if (DontMove()) {
            rigidbody2D.velocity = Vector3.zero;
            return;
        }

        // Speed of 0.2 or less counts as resting, which lets CheckpointSafetyCheck land on or
        // finish at a checkpoint.
        if (rigidbody2D.velocity.magnitude > 0.2f) {
            upsideDownTimer = UPSIDEDOWN_TIMER;        
        } else if (rigidbody2D.velocity.magnitude <= 0.2f) {
            CheckpointSafetyCheck();        
        }

        // A press over any 3D collider on layer 11, seen by any enabled camera, ends the step, so
        // such presses neither throttle nor apply the lift force.
        if (Input.GetMouseButton (0)) {
            foreach (var cam in Camera.allCameras) {
                if (!cam.enabled) {
                    continue;
                }
                var ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, float.PositiveInfinity, (1 << 11))) {
                    return;
                }
            }            
        }

        if(!startTap && !hit)
        {
            //Trail
            waitTrailTime -= Time.fixedDeltaTime;
            // Draws a trail segment every 0.05 seconds, then moves LastPos so the next segment
            // starts here.
            if (waitTrailTime <= 0f)
            {
                DrawTrail();
                LastPos = transform.position;
                waitTrailTime = 0.05f;
            }

            // Throttle only while the button is held and the final checkpoint has not been
            // reached.
            if(Input.GetMouseButton(0) && !lastCheckpointReached)
            {
                m_shopScreenOpened = false;
                // Start of a press: high drag 6, light gravity 10, smoke and propeller on.
                if (startAcceleration)
                {
                    motorVolume = 0.35f;
                    gravityAmount = 10f;
                    rigidbody2D.drag = 6f;
                    clickSmoke.enableEmission = true;
                    AnimateRudder();
                    startAcceleration = false;
                    stopAcceleration = true;
                }
                motorAudioLoopTime-=Time.deltaTime;

                // The motor sound restarts every 0.05 seconds while held; the first restart waits
                // for the initial 0.1.
                if(motorAudioLoopTime <= 0f)
                {
                    audio.Play();
                    motorAudioLoopTime = 0.05f;
                }

                // Pitch rises by 1 per second; starting at 1.5 it takes about 1.25 seconds to pass
                // 2.75.
                if(audioPitch<2.75f)
                {
                    audioPitch+=Time.deltaTime;
                }

                // Forward push of 100 along the nose plus 2 times pitch upward (5.5 at pitch
                // 2.75); applied at MotorForcePosition, so any offset from the centre of mass adds
                // torque.
                var MotorForceValue = transform.up*2*audioPitch+transform.right*100;
                rigidbody2D.AddForceAtPosition(MotorForceValue, MotorForcePosition.transform.position);
            }
            else
            {//Decceleration
                // Start of a release: drag off, smoke and propeller stopped.
                if(stopAcceleration)
                {
                    clickSmoke.enableEmission = false;
                    rigidbody2D.drag = 0f;
                    StopRudder();
                    stopAcceleration = false;
                    startAcceleration = true;
                }
                //gravity in minus position Y
                //Change motorVolume to 0f over time
                //Pitch back to normal

                if(gravityAmount<40f)
                {
                    // From 10, gravity reaches 40 after about 1.5 seconds of release.
                    gravityAmount+=Time.deltaTime*20f;
                }

                if(audioPitch>1.5f)
                {
                    audioPitch-=Time.deltaTime;
                }

                if(motorVolume>=0f)
                {
                    motorVolume-=Time.deltaTime;
                }

                // Above speed 20 drag grows with speed, e.g. 30 gives 0.5 and 60 gives 2; below 20
                // the drag keeps its last value.
                if(rigidbody2D.velocity.magnitude>=20f)
                {
                    rigidbody2D.drag = (rigidbody2D.velocity.magnitude-20f)/20f;
                }
            }
            audio.pitch = audioPitch;
            // With SFX disabled the motor loop keeps running but at zero volume.
            if (!Settings.Instance().SfxEnabled) {
                audio.volume = 0f;
            } else {

                audio.volume = motorVolume;
            }

            magnitudeCap = rigidbody2D.velocity.magnitude;
            magnitudeCapSquared = rigidbody2D.velocity.sqrMagnitude;

            // Clamping makes drag and lift stop growing above speed sqrt(10), about 3.16; e.g.
            // speed 2 gives 4, so drag 1 and lift 4.8.
            if(magnitudeCapSquared>10)
            {
                magnitudeCapSquared = 10f;
            }

            //Vertical drag
            drag = transform.right*(-1)*magnitudeCapSquared/4;

            if (drag.x <= 0f)
            {
                drag = transform.right*(-1)*magnitudeCapSquared/4;
            }

            //Horizontal lift
            lift = transform.up*magnitudeCapSquared*1.2f;

            // Custom gravity, straight down with strength gravityAmount (10 to 40).
            positionPH.x = 0;
            positionPH.y = gravityAmount*-1;
            positionPH.z = 0;
            gravity = positionPH;

            // Gravity, drag and lift are applied together at the wing point, so all three can turn
            // the plane.
            localLift = gravity+drag+lift;
            rigidbody2D.AddForceAtPosition(localLift,wingLiftPosition.transform.position);
        }
	}

    /// <summary>
    /// Runs while resting; after the final checkpoint it counts time and finishes the stage after
    /// 0.5 seconds.
    /// </summary>
    void CheckpointSafetyCheck() {
        if (lastCheckpointReached) {
            lastCheckpointTimer += Time.deltaTime;
            if (lastCheckpointTimer > 0.5f) {
                FinishCondition();
            }
            return;   
        }
        //Landing in Checkpoint
        safezoneRayPosition = transform.position;
        // The ray starts 1 unit below the plane's centre and counts only if its hit lies within
        // 1.5 units of the plane's height.
        safezoneRayPosition.y -= 1;
        RaycastHit2D hit = Physics2D.Raycast (safezoneRayPosition, -Vector2.up);
        if(hit.collider != null && Mathf.Abs(hit.point.y - transform.position.y) < 1.5f && hit.collider.tag == "safezone")
        {
            // The safezone component sits on the tagged collider's parent.
            var currentCheckpoint = hit.collider.gameObject.transform.parent.GetComponent<safezone>();
            // Lands only on a checkpoint number different from lastCheckpoint's and only more than
            // one second after the last landing.
            if (lastCheckpoint == null || currentCheckpoint.checkpointNumber != lastCheckpoint.checkpointNumber) {
                if (lastCollisionTime + 1.0f < Time.time) {
                    SafezoneHit(currentCheckpoint);
                }
            }
        }
    }

    /// <summary>
    /// Determines whether plane shoud stay on position
    /// </summary>
    /// <returns><c>true</c> if this instance don't move; otherwise, <c>false</c>.</returns>
    bool DontMove() {
        // doNotMove is set by MenuVisible whenever the menu state is not Ingame.
        return m_ingameShop.isVisible () || doNotMove;
    }

    /// <summary>
    /// Follows only while flying, aiming 4 units ahead of the plane at z -20; with catchUp 5 and a
    /// 0.02 step the camera covers 10% of the remaining gap per step.
    /// </summary>
    void CameraMovement(float Magnitude) {
        if (IsFlying) {
            cameraFollowPos.x = transform.position.x + 4;
            cameraFollowPos.y = transform.position.y;
            if (Magnitude > 30)
            {
                catchUp = Mathf.Lerp(catchUp, 13, Time.deltaTime);
            }
            else
            {
                catchUp = 5;
            }

            mainCamera.transform.position = 
                Vector3.Lerp (mainCamera.transform.position, cameraFollowPos, catchUp * Time.deltaTime);
        }
    }

    //Trail
    void DrawTrail() {
        CurrentPos = transform.position;
        float Step = 0.2f;
        float magnitude = Vector3.Distance(LastPos, CurrentPos);
        float Quantity = magnitude / Step;

        for (int i = 0, count = Mathf.CeilToInt (Quantity); i < count; i++)
        {
            // Move the X amount from the Start vector towards the End vector
            Vector3 PixelPoint = Vector3.MoveTowards(LastPos, CurrentPos, Step * i);
            PixelPoint.z = 0.75f;
            // The counter advances before use and wraps at 200, reusing the oldest pixel.
            PixelArrayCounter++;

            if (PixelArrayCounter >= PixelTrailArray.Length )
            {
                PixelArrayCounter = 0;
            }
            PixelTrailArray[PixelArrayCounter].transform.position = PixelPoint;

            PixelTrailArray[PixelArrayCounter].GetComponent<PixelFader>().StartFade();
        }
    }

    /// <summary>
    /// Reattaches the plane to its Start-time parent, undoing the reparenting done on a crash.
    /// </summary>
    public void ResetParent() {
        transform.parent = m_mainParent;
    }

    /// <summary>
    /// Turns physics on, lets the flight loop run and clears the finish state; hit is not cleared
    /// here, loadCheckPoint does that.
    /// </summary>
    public void startFlying() {
        rigidbody2D.isKinematic = false;
        startTap = false;
        Statistics.Instance().IsCrashed = false;
        lastCheckpointTimer = 0;
        lastCheckpointReached = false;
        IsFlying = true;

        _planeSignal.Dispatch(new PlaneStartsFlying());
    }

    /// <summary>
    /// Needs StartPos, which a full StageReset assigns from the stage info.
    /// </summary>
    public void ResetCheckpoint() {
        checkpointStartPos = StartPos.transform.position;
    }

    /// <summary>
    /// Puts the plane at checkpointStartPos (z -5) with velocity zeroed, kinematic and waiting for
    /// startFlying, and puts the camera 3 units ahead.
    /// </summary>
    void loadCheckPoint() {
        Statistics.Instance().SetLastDistance(lastDistance);
        lastCheckpointReached = false;
        lastCheckpointTimer = 0;
        hit = false;
        startTap = true;
        if (m_mainParent != transform.parent) {
            transform.parent = m_mainParent;
        }

        transform.position = 
            new Vector3(checkpointStartPos.x, checkpointStartPos.y, -5.0f);

        transform.rotation = new Quaternion(0, 0, 0, 0);
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.isKinematic = true;

        mainCamera.transform.position = 
            new Vector3(transform.position.x + 3, transform.position.y, -20);
        // LastPos takes this shifted position, so the first trail segment after a reload starts
        // from the checkpoint.
        checkpointStartPos.z = checkpointStartPos.z - 7;
         
        LastPos = checkpointStartPos;
        LightingReset();

        _planeSignal.Dispatch(new PlaneReset(transform.position));
    }

    /// <summary>
    /// Propeller animation runs during a press and stops on release or crash.
    /// </summary>
    void AnimateRudder()
    {
        propeller.GetComponent<tk2dSpriteAnimator>().Play();
    }

    void StopRudder()
    {
        propeller.GetComponent<tk2dSpriteAnimator>().Stop();
    }

    /// <summary>
    /// Makes all seven overlays transparent.
    /// </summary>
    void LightingReset()
    {
        color_45.color = Alpha0;
        color_90.color = Alpha0;
        color_135.color = Alpha0;
        color_180.color = Alpha0;
        color_225.color = Alpha0;
        color_270.color = Alpha0;
        color_315.color = Alpha0;
    }

    /// <summary>
    /// Cross-fades the overlays by the z angle: in each 45-degree band the lower angle's overlay is
    /// opaque and the next fades in, e.g. at 100 degrees color_90 has alpha 1, color_135 has
    /// (100-90)/45 = 0.22, and color_45 and color_180 are 0.
    /// </summary>
    void LightingUpdate()
    {
        float angle = 0;

        // Between 0 and 45 only color_45 fades in over the base sprite.
        if(transform.eulerAngles.z>=0    )
            if(transform.eulerAngles.z<=45    )
        {
            angle = transform.eulerAngles.z / 45;
            planeAlpha.a = angle;
            color_45.color = planeAlpha;
            planeAlpha.a = 0;
            color_90.color = planeAlpha;
        }

         if(transform.eulerAngles.z>=45)
            if(transform.eulerAngles.z<=90        )
        {
            angle = (transform.eulerAngles.z - 45) / 45;
            planeAlpha.a = 1;
            color_45.color = planeAlpha;
            planeAlpha.a = angle;
            color_90.color = planeAlpha;
            planeAlpha.a = 0;
            color_135.color = planeAlpha;
        }


         if (transform.eulerAngles.z >= 90)
        if (transform.eulerAngles.z <= 135)
        {
            angle = (transform.eulerAngles.z -90) / 45;
            planeAlpha.a = 1;
            color_90.color = planeAlpha;
            planeAlpha.a = angle;
            color_135.color = planeAlpha;
            planeAlpha.a = 0;
            color_45.color = planeAlpha;
            color_180.color = planeAlpha;
        }


         if (transform.eulerAngles.z >= 135)
        if (transform.eulerAngles.z <= 180)
        {
            angle = (transform.eulerAngles.z -135) / 45;
            planeAlpha.a = 1;
            color_135.color = planeAlpha;
            planeAlpha.a = angle;
            color_180.color = planeAlpha;
            planeAlpha.a = 0;
            color_90.color = planeAlpha;
            color_225.color = planeAlpha;
        }

          if(transform.eulerAngles.z>=180)
        if(transform.eulerAngles.z<=225)
        {
            angle = (transform.eulerAngles.z -180) / 45;
            planeAlpha.a = 1;
            color_180.color = planeAlpha;
            planeAlpha.a = angle;
            color_225.color = planeAlpha;
            planeAlpha.a = 0;
            color_135.color = planeAlpha;
            color_270.color = planeAlpha;
        }

        if(transform.eulerAngles.z>=225)
            if(transform.eulerAngles.z<=270)
        {
            angle = (transform.eulerAngles.z - 225) / 45;
            planeAlpha.a = 1;
            color_225.color = planeAlpha;
            planeAlpha.a = angle;
            color_270.color = planeAlpha;
            planeAlpha.a = 0;
            color_180.color = planeAlpha;
            color_315.color = planeAlpha;
        }

        if(transform.eulerAngles.z>=270)
            if(transform.eulerAngles.z<=315)
        {
            angle = (transform.eulerAngles.z -270) / 45;
            planeAlpha.a = 1;
            color_270.color = planeAlpha;
            planeAlpha.a = angle;
            color_315.color = planeAlpha;
            planeAlpha.a = 0;
            color_225.color = planeAlpha;
        }

        // From 315 color_315 fades out, reaching about 0.98 transparent at 359, back toward the
        // base sprite.
        if(transform.eulerAngles.z>=315)
            if(transform.eulerAngles.z<=359)
        {
            angle = (transform.eulerAngles.z -315) / 45;
            planeAlpha.a = 1-angle;
            color_315.color = planeAlpha;
            planeAlpha.a = 0;
            color_270.color = planeAlpha;
        }

        if(transform.rotation.z>=360.1f)
        {
            transform.rotation = new Quaternion(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Acts only after the final checkpoint: it stops flight, freezes the body, sets hit to keep
    /// the flight loop off, and announces the finished stage. It is reached from the rest timer,
    /// from contact near the last zone, and from a hit.
    /// </summary>
    void FinishCondition() {
        if (lastCheckpointReached) {
            IsFlying = false;
            gameObject.rigidbody2D.isKinematic = true;
            hit = true;
            _planeSignal.Dispatch(new StageFinished(StageManager.Instance.CurrentStage));
        }
    }

    /// <summary>
    /// Crash handling: it stops motion and sound, shakes the camera by 0.3 for 0.2 seconds, leaves
    /// a wreck and resets the edge flags so the next press redoes the acceleration setup.
    /// </summary>
    void PlaneHit(Collision2D coll) {
        audioPitch = 1.5f;
        IsFlying = false;
        iTween.ShakePosition(mainCamera.gameObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.2f));
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.isKinematic = true;
        CreateCrashedPlane(coll.transform);
        // The plane rides on the hit object until loadCheckPoint or NewStageLoaded restores
        // m_mainParent.
        transform.parent = coll.transform;

        audio.Stop();
        clickSmoke.enableEmission = false;
        StopRudder();
        stopAcceleration = false;
        startAcceleration = true;

        if (Settings.Instance().SfxEnabled) {
            crashSoundEmitter.Play();
        }
        // Passes the Statistics crash count plus one.
        _planeSignal.Dispatch(new PlaneCrashed(transform.position, Statistics.Instance().Crashes + 1));

        // The pop-up opens over the crash screen that the crash has just switched to.
        if (coll.collider.tag == "LockTile" && coll.collider.GetComponent<LockTile>() != null) {
            coll.collider.GetComponent<LockTile>().ShowPopUp();
        }
    }

    /// <summary>
    /// Continuous contact with untagged or LockTile colliders counts as a hit; OnCollisionEnter2D
    /// checks only untagged ones, so LockTile hits come through here.
    /// </summary>
    void OnCollisionStay2D(Collision2D coll) {
        if (!flickerPlane)
        {
            if (coll.collider.tag == "Untagged"
                || coll.collider.tag == "LockTile") {
                if (!hit && IsFlying && !flickerPlane) {

                    HitSomething(coll);
                }
            }
        }


        //Failing to land on checkpoint
        if (!rigidbody2D.isKinematic)
        {
            // A nearly stopped, non-kinematic plane touching a safezone can finish, be offered a
            // purchase or be flipped upright.
            if(rigidbody2D.velocity.magnitude <= 0.1f
               && coll.collider.tag == "safezone")
            {
                var currentSafeZone = coll.collider.gameObject.transform.parent.GetComponent<safezone>();
                // The final checkpoint finishes the stage only within 20 units of the zone.
                if (currentSafeZone.m_type == safezone.CheckpointType.Last 
                    && Vector3.Distance(transform.position, currentSafeZone.transform.position) < 20.0f) {
                    FinishCondition();                    
                }
                // Both the zone's own flag and m_shopScreenOpened must be clear, so the menu is
                // dispatched once per contact.
                if (!currentSafeZone.isBuyMenuOpened && !m_shopScreenOpened) {
                    if (currentSafeZone.isPayable && !currentSafeZone.isBought) {
                        if (Vector3.Distance(transform.position, currentSafeZone.transform.position) < 30.0f) {
                            // localEulerAngles.z lies between 0 and 360, so only angles from 0 to
                            // 1 degree count as level.
                            if (transform.localEulerAngles.z < 1.0f) {
                                currentSafeZone.isBuyMenuOpened = true;
                                _planeSignal.Dispatch(new OpenBuyMenuForCheckpoint(currentSafeZone));
                                m_shopScreenOpened = true;
                            }
                        }
                    } else {
                        // Free or already bought zones open the menu only on branded levels.
                        StageInfo stageInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);
                        if (stageInfo.isBrandedLevel && Vector3.Distance(transform.position, currentSafeZone.transform.position) < 30.0f) {
                            if (transform.localEulerAngles.z < 1.0f) {
                                currentSafeZone.isBuyMenuOpened = true;
                                _planeSignal.Dispatch(new OpenBuyMenuForCheckpoint(currentSafeZone));
                                m_shopScreenOpened = true;
                            }
                        }
                    }
                    
                }
                // CeilToInt of up.y is 1 only when up.y is above 0, so this branch runs when the
                // plane is on its side or upside down.
                if(Mathf.CeilToInt(transform.up.y) != 1f)
                {
                    upsideDownTimer -= Time.fixedDeltaTime;
                    if (upsideDownTimer <= 0) {
                        // Multiplying by 0.015 / fixedDeltaTime keeps force times step constant;
                        // at a 0.02 step the base force becomes (262.5, 450), or 0.8 times that
                        // with the SlowMotion power-up above level 2.
                        rigidbody2D.AddForceAtPosition(
                            (PowerUpManager.Instance.IsEnabled(PowerUpType.SlowMotion) && PowerUpManager.Instance.GetPowerUp(PowerUpType.SlowMotion).Level > 2 ?
                                sm_flipForce * 0.8f : sm_flipForce) * (0.015f / Time.fixedDeltaTime),
                                new Vector2(MotorForcePosition.transform.position.x,
                                            MotorForcePosition.transform.position.y));

                        upsideDownTimer = UPSIDEDOWN_TIMER;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base flip push, applied at the motor point when recovering an overturned plane.
    /// </summary>
    static Vector2 sm_flipForce = new Vector2(350f, 600f);

    /// <summary>
    /// Safezones are landed here on first contact, debounced by one second but without the
    /// different-checkpoint check of CheckpointSafetyCheck.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll) {
        if (coll.collider.tag == "Untagged") {
            if (!hit && IsFlying && !flickerPlane) {
                HitSomething(coll);
            }
        }
        else if (coll.collider.tag == "safezone") {
            if (lastCollisionTime + 1.0f < Time.time) {
                SafezoneHit(coll.collider.gameObject.transform.parent.GetComponent<safezone>());
            }
        }
    }

    private bool doNotMove = false;

    /// <summary>
    /// After the final checkpoint any hit finishes the stage rather than crashing.
    /// </summary>
    private void HitSomething(Collision2D coll) {
        if (lastCheckpointReached) {
            FinishCondition();
            return;
        }

        var rubberPlanePowerUp = PowerUpManager.Instance.GetPowerUp(PowerUpType.RubberPlane);
        // An enabled rubber plane with lifes above 0 turns the hit into a blink; the lifes count
        // is not changed here.
        if (rubberPlanePowerUp != null && ((RubberPlanePowerUp)rubberPlanePowerUp).lifes > 0
            && PowerUpManager.Instance.IsEnabled(PowerUpType.RubberPlane)) {
            _planeSignal.Dispatch(new RubberPlaneHit());
            Instantiate(rubberPlaneHitEffect, coll.contacts[0].point, new Quaternion(0, 0, 0, 0));
            flickerPlane = true;
            return;
        }

        // Setting hit afterwards stops the flight loop and ignores further hits until
        // loadCheckPoint.
        PlaneHit(coll);
        hit = true;
    }

    /// <summary>
    /// Announces the landing with the previous lastCheckpoint before it is replaced. A Vector3.zero
    /// result from CheckpointReached is handled as a refused landing.
    /// </summary>
    private void SafezoneHit(safezone zone) {
        _planeSignal.Dispatch(new CheckpointLanded(zone, lastCheckpoint));
        lastLandedCheckpoint = zone;
        Vector3 checkpointPosition = zone.CheckpointReached();
        if (checkpointPosition != Vector3.zero) {
            if (lastDistance == 0 || zone.checkpointNumber != lastCheckpoint.checkpointNumber) {
                // e.g. TotalDistance 120, checkpoint start x 50 and plane x 47 give 120 + 3 = 123.
                lastDistance = Statistics.Instance().TotalDistance + DiffToPosition(checkpointPosition.x);
                SaveLevelProgress();
            }
            lastCheckpoint = zone;
            checkpointStartPos = checkpointPosition;
            _planeSignal.Dispatch(new CheckpointReached(zone, checkpointPosition));
            // The final checkpoint clears saved progress, so the next first load starts the stage
            // fresh.
            if (zone.m_type == safezone.CheckpointType.Last) {
                lastCheckpointReached = true;
                ClearLevelProgress();
                HPlayerPrefs.SetString("CompletedStage", StageManager.Instance.CurrentStage);
            }
        } else {
            //Ako je zauzet Checkpoint, dohvatiti StartPos za tocnu distance
            checkpointPosition = zone.transform.FindChild("StartPos").transform.position;
            lastDistanceIfBought = Statistics.Instance().TotalDistance + DiffToPosition(checkpointPosition.x);
        }

        // Landing on the first checkpoint shows the power-ups screen once the PowerUpsEnabled key
        // equals 1.
        if (zone.m_type == safezone.CheckpointType.First 
            && HPlayerPrefs.GetInt("PowerUpsEnabled", 0) == 1) {
            UIController.Instance.PushState(UIController.MenuState.PowerUpsUnlocked, true);
        }
        
        // Updated even when the landing is refused, so both paths are debounced.
        lastCollisionTime = Time.time;
    }

    //saving level progress
    private void SaveLevelProgress() {
        HPlayerPrefs.SetInt("SaveCheckpoint", lastLandedCheckpoint.checkpointNumber);
        HPlayerPrefs.SetFloat("SaveDistance", lastDistance);
        HPlayerPrefs.SetInt("SaveCrashes", (int)Statistics.Instance().Crashes);
        HPlayerPrefs.SetFloat("SaveDistanceWithoutCrashing", Statistics.Instance().DistanceWithoutCrashing);
        HPlayerPrefs.Save();
    }

    //clear level progress
    private void ClearLevelProgress() {
        // Also removes SaveFlightInstructor, a key this class never writes.
        HPlayerPrefs.DeleteKey("SaveCheckpoint");
        HPlayerPrefs.DeleteKey("SaveDistance");
        HPlayerPrefs.DeleteKey("SaveCrashes");
        HPlayerPrefs.DeleteKey("SaveDistanceWithoutCrashing");
        HPlayerPrefs.DeleteKey("SaveFlightInstructor");
    }

    //loading level progress
    private bool LoadLevelProgress() {
        if (!HPlayerPrefs.HasKey("SaveCheckpoint")) {
            return false;
        }

        if (!HPlayerPrefs.HasKey("SaveDistance")) {
            return false;
        }

        if (!HPlayerPrefs.HasKey("SaveCrashes")) {
            return false;
        }

        if (!HPlayerPrefs.HasKey("SaveDistanceWithoutCrashing")) {
            return false;
        }

        int saveCheckpoint = HPlayerPrefs.GetInt("SaveCheckpoint", 0);
        lastDistance = HPlayerPrefs.GetFloat("SaveDistance", 0f);
        uint saveCrashes = (uint)HPlayerPrefs.GetInt("SaveCrashes", 0);
        float saveDistanceWithoutCrashing = HPlayerPrefs.GetFloat("SaveDistanceWithoutCrashing", 0f);

        safezone[] safeZones = FindObjectsOfType<safezone>();
        safezone checkpoint = null;
        foreach (safezone zone in safeZones) {
            if (zone.checkpointNumber == saveCheckpoint) {
                checkpoint = zone;
                break;
            }
        }

        //if information is wrong reset level progress
        if (checkpoint == null) {
            return false;
        }

        //set last checkpoint component; progress is saved only on a free or bought checkpoint
        lastCheckpoint = checkpoint;
        // Marked bought so the saved checkpoint is treated as already paid.
        lastCheckpoint.isBought = true;
        checkpointStartPos = lastCheckpoint.transform.FindChild("StartPos").transform.position;

        // The last argument tells Statistics whether the saved checkpoint is the stage's first.
        Statistics.Instance().SetSavedProgress(lastDistance, saveCrashes, saveDistanceWithoutCrashing, 
            checkpoint.m_type == safezone.CheckpointType.First);

        return true;
    }

    /// <summary>
    /// Null after a full StageReset and after loading saved progress, until the next landing.
    /// </summary>
    public safezone GetLastLandedCheckpoint() {
        return lastLandedCheckpoint;
    }

    //Return diff from plane x absolute position
    float DiffToPosition(float x) {
        // Sometimes lastDistance is calculated as something negative, which can 
        // cause HPlayerPrefs errors if saved (NaN is saved/loaded as 0).
        if (x > transform.position.x) {
            return x - transform.position.x;
        }

        return 0;
    }

    /// <summary>
    /// Registers this rigidbody with every wind and buoyancy controller in the newly loaded scene.
    /// </summary>
    void AttachZones() {
        WindController2D[] windControllers = GameObject.FindObjectsOfType<WindController2D> ();
        foreach(WindController2D W in windControllers)
        {
            W.AddRigidbody(this.rigidbody2D);
        }
        BuoyancyController2D[] buoyancyControllers = GameObject.FindObjectsOfType<BuoyancyController2D> ();
        foreach(BuoyancyController2D b in buoyancyControllers)
        {
            b.AddRigidbody(this.rigidbody2D);
        }
    }

    /// <summary>
    /// Handles stage messages: a StageReset rebuilds or restores state and always ends in
    /// loadCheckPoint, and a RestartFromCheckpoint reloads and flies at once.
    /// </summary>
    public void Listen<T>(T message) {
        if (message is NewStageLoaded) {
            AttachZones();
            transform.parent = m_mainParent;
        } else if (message is StageReset) {
            // Saved progress is tried only on the first load; FirstLoad is cleared on both paths.
            if (StageManager.Instance.FirstLoad && LoadLevelProgress()) {
                StageManager.Instance.FirstLoad = false;
            } else {
                StageManager.Instance.FirstLoad = false;
                var info = message as StageReset;
                clickSmoke.enableEmission = false;
                lastCheckpointReached = false;
                lastCheckpointTimer = 0;
                lastCheckpoint = null;
                lastLandedCheckpoint = null;
                lastDistance = 0;
                StartPos = info.Info.StartPoint;
                Utils.Assert(StartPos != null, "could not find stage StartPos");
                ResetCrashedPlanes();
                ResetCheckpoint();
            }
            loadCheckPoint();
        } else if (message is NewStageLoading) {
            // Stops camera follow and finish tracking while the next stage loads.
            IsFlying = false;
            lastCheckpointReached = false;
            lastCheckpointTimer = 0;
        } else if (message is RestartFromCheckpoint) {
            loadCheckPoint();
            startFlying();
        } else if (message is CheckpointBought) {
            var info = message as CheckpointBought;
            // The bought zone becomes the restart point with the distance computed when it was
            // landed on, and progress is saved for it.
            checkpointStartPos = info.Checkpoint.transform.FindChild("StartPos").transform.position;
            lastCheckpoint = info.Checkpoint;
            lastDistance = lastDistanceIfBought;
            SaveLevelProgress();
        } else if (message is MenuVisible) {
            var info = message as MenuVisible;
            // Any menu state other than Ingame freezes the plane through DontMove.
            doNotMove = info.State != UIController.MenuState.Ingame;
        }
    }
}
