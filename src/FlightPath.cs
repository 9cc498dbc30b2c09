/*
 * Moves a plane marker between hangars on a map, kept as a single scene-wide instance. FlyToHangar
 * either places the marker at the first hangar it is given or, once a start hangar exists, turns
 * the marker toward the target and arms a wait timer. Update counts that timer down with unscaled
 * UI time, then tweens the marker from the start hangar to the end hangar. On completion the end
 * hangar becomes the start, and its stage-start menu opens if the world map is showing. A delayed
 * OpenInfo uses a second timer, which Update counts only while no flight wait is pending.
 */
using UnityEngine;
using Holoville.HOTween;
using RENROREX.Signals;

public class FlightPath : MonoBehaviour, IChainListener
{
    /// <summary>
    /// Set in Awake; a second instance logs an error and pauses the editor, then replaces the
    /// first.
    /// </summary>
    private static FlightPath instance;
    public static FlightPath Instance { get { return instance; } }

    /// <summary>
    /// True from FlyToHangar until the plane tween completes.
    /// </summary>
    public bool Tweening { get; private set; }

    public Hangar    StartHangar;
    public Hangar    EndHangar;
    public tk2dUISpriteAnimator Plane;
    public float             Position;

    public Vector3   LineStartPosition;
    public Vector3   LineEndPosition;

    public GameObject PlaneMapObject;

    /// <summary>
    /// Seconds left before a delayed OpenInfo fires for StartHangar; zero or less means none is
    /// pending.
    /// </summary>
    private float    m_openInfoTimer;

    private BubbleSignal _signal;
    /// <summary>
    /// Seconds left before a requested flight starts; Update launches the tween on the frame this
    /// reaches zero or below.
    /// </summary>
    private float m_waitTime;

    private void Awake()
    {
        if ( instance != null )
        {
            Debug.LogError( "multiple instances of FlightPath!" );
            Debug.Break();
        }
        
        instance = this;

        // Cleared here, so the first FlyToHangar or WarpToHangar only places the marker instead of
        // flying it.
        StartHangar = null;
    }

    private void Start()
    {
        _signal = new BubbleSignal(transform);
    }

    private void Update()
    {
        if ( Tweening && m_waitTime > 0)
        {
            m_waitTime -= tk2dUITime.deltaTime;
            if (m_waitTime <= 0)
            {
                // HOTween.From animates from the given position to the object's current one, so
                // the marker is first moved to the end hangar; the flight lasts 2 seconds and
                // ignores the time scale.
                PlaneMapObject.transform.position = EndHangar.transform.position;
                HOTween.From(PlaneMapObject.transform, 2.0f, new TweenParms().Prop("position", StartHangar.transform.position).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnPlay(PlaneTweenStart).OnComplete(PlaneTweenCompleted));
            }

        }
        else if ( m_openInfoTimer > 0 )
        {
            m_openInfoTimer -= tk2dUITime.deltaTime;
            // The menu opens only if the world map is still the current state when the timer runs
            // out; otherwise the request is dropped.
            if ( m_openInfoTimer <= 0 && UIController.Instance.CurrentState == UIController.MenuState.WorldMap )
                OpenInfo( StartHangar );
        }
    }

    public void FlyToHangar( Hangar hangar, float waitTime)
    {
        // With no start hangar there is nothing to fly from, so the marker is just placed at the
        // target and the wait time is ignored.
        if ( StartHangar == null )
        {
            Debug.Log( "no start hangar set" );

            StartHangar = hangar;
            PlaneMapObject.gameObject.transform.position = StartHangar.transform.position;
            PlaneMapObject.gameObject.SetActive(true);
        }
        else
        {
            // Records both hangars and turns the marker toward the target before the wait begins.
            ShowProgress( StartHangar, hangar );
            Tweening = true;

            // A wait of zero still lets Update start the flight, on its next frame.
            m_waitTime = Mathf.Max( waitTime, float.Epsilon );
        }
    }

    public void WarpToHangar( Hangar hangar )
    {
        // A null hangar leaves the marker where it is.
        if (hangar == null) return;
        StartHangar = hangar;
        PlaneMapObject.gameObject.transform.position = StartHangar.transform.position;
        PlaneMapObject.gameObject.SetActive(true);
    }

    private void PlaneTweenStart()
    {
        // The engine sound plays only when settings exist, sound effects are on and the marker has
        // an audio source; the completion handler checks the same three things.
        if (Settings.Instance() != null && Settings.Instance().SfxEnabled && PlaneMapObject.audio != null)
        {
            PlaneMapObject.audio.Play();
        }
    }

    private void PlaneTweenCompleted()
    {
        if (Settings.Instance() != null && Settings.Instance().SfxEnabled && PlaneMapObject.audio != null)
        {
            PlaneMapObject.audio.Stop();
        }

        // The arrival hangar becomes the new origin, and the marker switches to its floating
        // animation and snaps exactly onto it.
        StartHangar = EndHangar;
        Plane.Play( "PlaneMarker_Floating" );
        PlaneMapObject.gameObject.transform.position = StartHangar.transform.position;
        Tweening = false;
        
         if ( UIController.Instance.CurrentState == UIController.MenuState.WorldMap )
             OpenInfo( StartHangar );
    }

    public void OpenInfo( Hangar hangar, float waitTime = 0 )
    {
        // A wait of zero opens the stage-start menu at once; any other value stores the hangar and
        // arms the timer that Update counts down.
        if ( waitTime == 0 )
        {
			// The stage is selected before the menu is pushed; the menu depends on the stage's
			// level type, and StageStart is used for any type not listed.
			StageManager.Instance.SelectedStage = hangar.StageInfo.SceneName;
			
            switch ( hangar.StageInfo.LevelType )
            {
                case StageType.Challenge: UIController.Instance.PushState( UIController.MenuState.StageStartChallenge, true ); break;
                case StageType.Boss: UIController.Instance.PushState( UIController.MenuState.StageStartBoss, true ); break;
                default: UIController.Instance.PushState( UIController.MenuState.StageStart, true ); break;
            }
            
        }
        else
        {
            StartHangar = hangar;
            m_openInfoTimer = waitTime;
        }
    }


    private void ShowProgress( Hangar start, Hangar end )
    {
        StartHangar = start;
        EndHangar = end;
        //get the angle the plane marker is facing
        float rad = Mathf.Atan2( end.transform.position.y - start.transform.position.y, end.transform.position.x - start.transform.position.x );
        // Example: a target up and to the left by equal amounts gives atan2(1, -1), which is 135
        // degrees.
        float deg = rad * 180 / Mathf.PI;   
        // Atan2 returns -180 to 180, so negative angles are shifted into 0 to 360. Example: -45
        // becomes 315, which gives frame 7, and 135 gives frame 3.
        if(deg < 0)
        {
            deg = 360 + deg;
        }

        // Playing and then stopping the clip selects the direction clip without animating it, so
        // SetFrame can pick a still frame.
        Plane.Play( "PlaneMarker" );
        Plane.Stop();

        //the animation "PlaneMarker" contains 8 frames each with a delta of 45°. We need the frame to play.
        int frame = Mathf.RoundToInt( deg / 45.0f );
        // 337.5° and up rounds to 8 and wraps to frame 0.
        Plane.SetFrame( ( frame > 7 || frame < 0 ) ? 0 : frame );
        PlaneMapObject.gameObject.transform.position = this.StartHangar.transform.position;
        PlaneMapObject.gameObject.SetActive(true);
    }

	public void Listen<T>(T message) {
		
		// A selected stage snaps the marker back onto the current start hangar; if none is set
		// yet, nothing moves.
		if ( message is StageSelected ) {
			WarpToHangar( StartHangar );
		}
	}
}
