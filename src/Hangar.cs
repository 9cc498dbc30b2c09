/*
 * Drives one stage marker on the world map. It picks the marker sprite from the stage's lock state
 * and type, runs a timed construction countdown saved in HPlayerPrefs, and draws curved dotted
 * lines to the hangars in connectedHangars. Awake builds the selection marker and the optional
 * treasure box. Initialize must then create the state machine and the connection lines before
 * UpdateLevelState starts the machine from LevelState. LevelState is the shared switch:
 * StartBuilding, ReadBuildingTimer and UpdateBuilding change it, and the machine's transition
 * conditions poll it on each Update while IsAlive is true, then play the unlock or construction
 * animation and refresh the info box through UpdateStage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Vectrosity;

public class Hangar : MonoBehaviour {

    /// <summary>
    /// Named sprite shown on the info box flag while this hangar is selected; SetSelected swaps
    /// back to the sprite id captured in Awake.
    /// </summary>
    private const string hangarFlagSelectedSprite = "Stage_Info_03";

    public StageInfo StageInfo;
    public GameObject InfoBox;
    public int StageNumber { get; set; }
    /// <summary>
    /// Construction length in minutes. Awake multiplies BuildingTime by it, so the default 180
    /// gives 10,800,000 ms, which is a 10,800 second countdown.
    /// </summary>
    public int BuildingtimeMinutes = 180;
    
    private GameObject BossLock;
    public tk2dSpriteAnimator Stars;
    public tk2dUISpriteAnimator transitionAnim;
    public State LevelState;
    /// <summary>
    /// Targets of the map lines built in BuildConnections; null entries are skipped, and each line
    /// is keyed by its target hangar.
    /// </summary>
    public Hangar[] connectedHangars;
    public TextMesh levelNameText;
    public string VisibleStageName;
    /// <summary>
    /// Gates the state machine: Update only ticks it while this is true, and Initialize resets it
    /// to false.
    /// </summary>
    public bool IsAlive = false;

    private tk2dSprite sprite;
    private tk2dSpriteCollectionData Collection { get { return HangarParameters.Instance.SpriteCollection; } }

    #region Properties

    /// <summary>
    /// Sprite id for the current state: the stage-type sprite once unlocked, otherwise the locked
    /// or under-construction sprite. Transition falls through to the locked sprite.
    /// </summary>
    public int HangarSprite
    {
        get
        {
            if ( LevelState == State.Unlocked )
            {
                return GetStageTypeSprite( this.StageInfo.LevelType );
            }
            else
            {
                return GetSpriteFromState( LevelState );
            }
        }
    }

    public Vector3 PlanePathStart { get; private set; }
    public Vector3 PlanePathEnd { get; private set; }

    #endregion

    public enum State
    {
        Locked,
        InConstruction,
        Unlocked,
        Transition
    }
    
    /// <summary>
    /// Milliseconds per minute until Awake scales it by BuildingtimeMinutes; StartBuilding and
    /// ReadBuildingTimer divide it by 1000 to get seconds.
    /// </summary>
    private long BuildingTime = 1000 * 60;
    private Dictionary<Hangar, VectorLine> connectionLines;

    #region FSM
    FSM fsm = new FSM();

    FSM.State stateLocked;
    FSM.State stateUnlocked;
    FSM.State stateUnderConstruction;
    #endregion

    /// <summary>
    /// Seconds left on the construction countdown. UpdateBuilding lowers it each frame, and
    /// ReadBuildingTimer recomputes it from the saved start time.
    /// </summary>
    private float m_buildingTimer;
    /// <summary>
    /// Start timestamp in DateTime binary form, the same value written to the HangarBuilder{n}_time
    /// key.
    /// </summary>
    private long m_buildingTime;
    private bool m_buidingOngoing = false;
    private Vector3 infoBoxNormalPosition;
    /// <summary>
    /// Info box position during construction: 2 units left and 1 up from its normal spot, with z
    /// forced to -4.
    /// </summary>
    private Vector3 infoBoxWaitingPosition;
    private float infoTimeCharacterSize = 0.08f;

    private TextMesh infoBoxText;
    private tk2dSprite hangarFlag;
    private int hangarFlagNormalSprite;

    private TreasureBox treasure;
    GameObject selectedObject = null;
    tk2dUISpriteAnimator selectAnimation;

    /// <summary>
    /// Runs before Initialize. It needs InfoBox to have a child named InfoBox that carries a
    /// tk2dSprite, and it needs StageInfo to be assigned.
    /// </summary>
    void Awake()
    {
        // The selection marker is created once, parented at the hangar origin, and hidden until
        // SetSelected turns it on.
        selectedObject = Instantiate( Resources.Load( "SagaMapLevelSelected" ) ) as GameObject;
        selectAnimation = selectedObject.GetComponentInChildren<tk2dUISpriteAnimator>();
        selectedObject.transform.parent = transform;
        selectedObject.transform.localPosition = Vector3.zero;
        selectedObject.SetActive( false );

        // Prepare for quick-hangar position.
        hangarFlag = InfoBox.transform.FindChild( "InfoBox" ).GetComponent<tk2dSprite>();
        hangarFlagNormalSprite = hangarFlag.spriteId;
        infoBoxNormalPosition = InfoBox.transform.localPosition;
        infoBoxWaitingPosition = new Vector3( InfoBox.transform.localPosition.x - 2, InfoBox.transform.localPosition.y + 1, -4 );

        // Instantiate Treasure Box if needed.
        if ( StageInfo.Treasure != StageInfo.TreasureType.None )
        {
            GameObject treasureObj = Instantiate( Resources.Load( "SagaMapTreasure" ) ) as GameObject;
            treasureObj.transform.parent = transform;
            treasureObj.transform.localPosition = Vector3.zero;
            treasure = treasureObj.GetComponent<TreasureBox>();
        }

        // Scale building time to minutes
        BuildingTime *= BuildingtimeMinutes;
    }

    /// <summary>
    /// On resume, a running countdown is recomputed from the stored start time against
    /// DateTime.Now, so time spent paused still counts toward construction.
    /// </summary>
    void OnApplicationPause( bool paused )
    {
        if ( !paused )
        {
            if ( m_buidingOngoing )
            {
                ReadBuildingTimer();
            }
        }
    }
    
    /// <summary>
    /// Must run after Awake and before UpdateLevelState, because it creates the FSM states that
    /// UpdateLevelState starts from and the lines that SetConnectionLines toggles.
    /// </summary>
    public void Initialize()
    {
        CreateFSM();
        sprite = GetComponent<tk2dSprite>();

        connectionLines = new Dictionary<Hangar, VectorLine>();

        BuildConnections();

        transitionAnim.gameObject.SetActive( false );

        IsAlive = false;

        if ( StageInfo.LevelType == StageType.Boss )
        {
            // Boss hangars shift their info box 0.5 units left.
            InfoBox.transform.localPosition = new Vector3( InfoBox.transform.localPosition.x - 0.5f, InfoBox.transform.localPosition.y, InfoBox.transform.localPosition.z );
        }
    }

    /// <summary>
    /// Starts the FSM in the state that matches LevelState; Transition, or any unlisted value,
    /// starts in Locked. For InConstruction it first reloads the saved timer. If the time has
    /// already run out, that sets LevelState to Unlocked while the chosen state stays
    /// UnderConstruction, whose Unlocked transition condition then holds.
    /// </summary>
    public void UpdateLevelState()
    {
        FSM.State state = stateLocked;
        switch ( LevelState )
        {
            case State.InConstruction:
                state = stateUnderConstruction;
                ReadBuildingTimer();
                break;
            case State.Locked:
                state = stateLocked;
                break;
            case State.Unlocked:
                state = stateUnlocked;
                break;
        }

        fsm.Start( state, gameObject, false );
    }

    /// <summary>
    /// Formats the remaining seconds as hours, minutes and seconds; for example, 7265 seconds gives
    /// 02:01:05.
    /// </summary>
    public string GetBuildingTimeText()
    {
        TimeSpan ts = TimeSpan.FromSeconds( m_buildingTimer );
        return string.Format( "{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds );
    }

    /// <summary>
    /// Ignored while a countdown is already running. It saves a started flag and the start
    /// timestamp under keys built from StageNumber, so ReadBuildingTimer can resume the countdown
    /// after a restart.
    /// </summary>
    public void StartBuilding()
    {
        if ( m_buidingOngoing == true )
        {
            return;
        }

        Utils.DebugLog( "Hangar.StartBuilding :: Underconstruction started + " + StageNumber );
        
        // Start time in DateTime binary form, the same value saved under the _time key below.
        m_buildingTime = Convert.ToInt64( DateTime.Now.ToBinary().ToString() );
        // Full duration in seconds: 10,800 with the default settings.
        m_buildingTimer = BuildingTime / 1000.0f;
        HPlayerPrefs.SetInt( string.Format( "HangarBuilder{0}_started", StageNumber ), 1 );
        HPlayerPrefs.Save();
        m_buidingOngoing = true;
        LevelState = State.InConstruction;

        HPlayerPrefs.SetString( string.Format( "HangarBuilder{0}_time", StageNumber ), DateTime.FromBinary( m_buildingTime ).ToBinary().ToString() );
        HPlayerPrefs.Save();
    }

    /// <summary>
    /// Does nothing unless the started flag exists for this StageNumber. Remaining time is the full
    /// duration minus the wall-clock time since the stored start, and a missing time key defaults
    /// to now, which gives the full duration. Example: a 10,800 s build started an hour ago leaves
    /// 7,200 s.
    /// </summary>
    public void ReadBuildingTimer()
    {
        if ( HPlayerPrefs.HasKey( string.Format( "HangarBuilder{0}_started", StageNumber ) ) )
        {
            long savedStart = Convert.ToInt64( HPlayerPrefs.GetString( string.Format( "HangarBuilder{0}_time", StageNumber ), DateTime.Now.ToBinary().ToString() ) );
            DateTime startTime = DateTime.FromBinary( savedStart );
            DateTime currentTime = DateTime.Now;

            m_buildingTime = Convert.ToInt64( startTime.ToBinary().ToString() );

            TimeSpan timeDif = currentTime - startTime;
            m_buildingTimer = BuildingTime / 1000.0f - Convert.ToSingle( timeDif.TotalSeconds );

            // If the build finished while away, the stage is unlocked at once through StageManager
            // instead of waiting for UpdateBuilding.
            if ( m_buildingTimer <= 0 )
            {
                m_buidingOngoing = false;
                LevelState = State.Unlocked;
                StageManager.Instance.UnlockStage( StageInfo.SceneName );
            }
            else
            {
                m_buidingOngoing = true;
                LevelState = State.InConstruction;
            }
        }
    }

    /// <summary>
    /// Per-frame countdown using tk2dUITime.deltaTime. The info box text is refreshed only while
    /// the world map menu is current and UpdateStage has cached infoBoxText.
    /// </summary>
    void UpdateBuilding()
    {
        if ( m_buidingOngoing )
        {
            m_buildingTimer = m_buildingTimer - tk2dUITime.deltaTime;
            
            // Setting LevelState to Unlocked is what lets the UnderConstruction state's transition
            // fire on a later FSM tick.
            if ( m_buildingTimer <= 0 )
            {
                LevelState = State.Unlocked;
                StageManager.Instance.UnlockStage( StageInfo.SceneName );
                m_buidingOngoing = false;
            }
            else
            {
                if ( UIController.Instance.CurrentState == UIController.MenuState.WorldMap && infoBoxText != null )
                {
                    infoBoxText.text = GetBuildingTimeText();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the label, stars, boss badge and treasure for the current LevelState; in Locked or
    /// Transition only the name text changes.
    /// </summary>
    public void UpdateStage()
    {
        levelNameText.text = VisibleStageName;

        if ( LevelState == State.Unlocked )
        {
            InfoBox.SetActive( true );

            if ( this.StageInfo.LevelType == StageType.Challenge )
            {
                Stars.gameObject.SetActive( false );
            }
            else
            {
                // The star count selects the animator frame at one star per frame: 3 stars shows
                // frame 2, and 0 stars hides the stars.
                int starCount = Statistics.Instance().GetStarCount( StageInfo.SceneName );
                if ( starCount > 0 )
                {
                    Stars.gameObject.SetActive( true );
                    Stars.SetFrame( starCount - 1 );
                }
                else
                {
                    Stars.gameObject.SetActive( false );
                }
            }

            // Boss badge upadate
            if ( StageInfo.LevelType == StageType.Boss && !HPlayerPrefs.HasKey( string.Format( "HangarBoss_{0}_open", StageInfo.SceneName ) ) )
            {
                // The boss badge is created lazily, once, while the HangarBoss_{scene}_open key is
                // absent. OpenBossLock writes that key, so later calls skip this block.
                if ( BossLock == null )
                {
                    BossLock = Instantiate( Resources.Load( "BossStarLock" ) ) as GameObject;
                    BossLock.transform.parent = transform;
                    BossLock.transform.localPosition = new Vector3( -0.095f, 0.2f, -1.5f );
                }

                BossLock.SetActive( true );

                // Rattles when the star count returned without a stage name reaches
                // BossMedalLimit; otherwise it plays the locked animation.
                if ( StageInfo.BossMedalLimit <= Statistics.Instance().GetStarCount() )
                {
                    BossLock.GetComponent<tk2dUISpriteAnimator>().Play( "StarbaRattle" );
                }
                else
                {
                    BossLock.GetComponent<tk2dUISpriteAnimator>().Play( "StarbaLocked" );
                }
            }

            if ( treasure != null )
            {
                // The chest shows as opened once the stage record has a distance above zero.
                treasure.SetOpened( Statistics.Instance().GetStageRecord( StageInfo.SceneName ).distance > 0 );
            }
        }
        else if ( LevelState == State.InConstruction )
        {
            // Moves the info box to its waiting spot, caches its TextMesh for UpdateBuilding, and
            // shows the countdown in smaller characters.
            InfoBox.SetActive( true );

            InfoBox.transform.localPosition = infoBoxWaitingPosition;
            infoBoxText = InfoBox.GetComponentInChildren<TextMesh>();
            ReadBuildingTimer();
            infoBoxText.text = GetBuildingTimeText();
            infoBoxText.characterSize = infoTimeCharacterSize;

            Stars.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Requires Initialize to have built connectionLines; it shows or hides every line through its
    /// renderer.
    /// </summary>
    public void SetConnectionLines( bool visible )
    {
        foreach ( var v in connectionLines.Values )
        {
            v.vectorObject.renderer.enabled = visible;
        }
    }

    /// <summary>
    /// Builds four states. Locked moves to Unlocking or UnderConstruction as LevelState changes.
    /// Unlocking plays the unlock animation and moves to Unlocked when the animation stops playing.
    /// UnderConstruction goes straight to Unlocked, without the unlock animation, once the
    /// countdown sets LevelState.
    /// </summary>
    void CreateFSM()
    {
        stateLocked = fsm.NewState( "Locked" );
        stateUnderConstruction = fsm.NewState( "UnderConstruction" );
        stateUnlocked = fsm.NewState( "Unlocked" );
        var stateUnlocking = fsm.NewState( "Unlocking" );

        // Locked state
        stateLocked.onEnter = (state) => {
                sprite.SetSprite( HangarSprite );
                SetConnectionLines( false );
        };

        stateLocked.AddTransition( new FSM.Transition()
        {
            to = stateUnlocking, 
            condition = ( from, to ) => { return LevelState == State.Unlocked; }
        } );
        stateLocked.AddTransition( new FSM.Transition()
        {
            to = stateUnderConstruction,
            condition = ( from, to ) => { return LevelState == State.InConstruction; }
        } );

        // Unlocking State
        stateUnlocking.onEnter = ( state ) =>
            {
                // Transition keeps both Locked conditions false while the animation plays;
                // Unlocked's onEnter sets LevelState back.
                LevelState = State.Transition;
                sprite.SetSprite( GetStageTypeSprite( this.StageInfo.LevelType ) );
                transitionAnim.gameObject.SetActive( true );
                if ( Settings.Instance() != null && Settings.Instance().SfxEnabled )
                {
                    // The unlock sound plays only when sound effects are enabled, at a quarter of
                    // the source's current volume.
                    transitionAnim.gameObject.audio.volume = transitionAnim.gameObject.audio.volume * 0.25f;
                    transitionAnim.gameObject.audio.Play();
                }
                transitionAnim.enabled = true;
                transitionAnim.Play( HangarParameters.Instance._hangarTransitionAnimUnlocking );
                SetConnectionLines( true );
        };
        stateUnlocking.onUpdate = ( state ) =>
            {
        };
        stateUnlocking.onExit = ( state ) =>
            {
                transitionAnim.Stop();
                transitionAnim.gameObject.SetActive( false );
        };

        stateUnlocking.AddTransition( new FSM.Transition()
        {
            to = stateUnlocked,
            condition = ( from, to ) => { return !transitionAnim.Playing; }
        } );

        // Under construction state
        stateUnderConstruction.onEnter = ( state ) =>
            {
                sprite.SetSprite( HangarSprite );
                transitionAnim.gameObject.SetActive( true );
                transitionAnim.enabled = true;
                transitionAnim.Play( HangarParameters.Instance._hangarTransitionAnimUnderConstruction );
                SetConnectionLines( true );
        };
        stateUnderConstruction.onExit = ( state ) =>
            {
                transitionAnim.Stop();
                transitionAnim.gameObject.SetActive( false );
                // Puts the info box back from its waiting position and redraws the stage, which is
                // Unlocked by the time this exit runs.
                InfoBox.transform.localPosition = infoBoxNormalPosition;
                this.UpdateStage();
        };
        stateUnderConstruction.onUpdate = ( state ) =>
            {  };

        stateUnderConstruction.AddTransition( new FSM.Transition()
        {
            to = stateUnlocked,
            condition = ( from, to ) => { return LevelState == State.Unlocked; }
        } );

        // Unlocked state
        stateUnlocked.onEnter = (state) =>
            {
                // Needed after Unlocking, which left LevelState at Transition.
                LevelState = State.Unlocked;
                sprite.SetSprite( GetStageTypeSprite( this.StageInfo.LevelType ) );
                InfoBox.SetActive( true );

                // Only boss hangars refresh here, so their badge appears right after unlocking.
                if ( StageInfo.LevelType == StageType.Boss )
                {
                    UpdateStage();
                }
        };
        stateUnlocked.onExit = ( state ) =>
            {
                InfoBox.SetActive( false );
                Stars.gameObject.SetActive( false );
            };
    }

    /// <summary>
    /// Selects every hangar in the scene whose SceneName matches the given hangar's and deselects
    /// the rest; the calling instance is treated like any other.
    /// </summary>
    public void SetHangarSelected( Hangar hangar )
    {
        Hangar[] hangars = FindObjectsOfType<Hangar>();
        foreach ( var h in hangars )
        {
            h.SetSelected( h.StageInfo.SceneName == hangar.StageInfo.SceneName );
        }
    }

    /// <summary>
    /// The construction countdown runs even while IsAlive is false; only the state machine is
    /// gated.
    /// </summary>
    void Update()
    {
        if ( IsAlive )
        {
            fsm.Update();
        }

        UpdateBuilding();
    }

    /// <summary>
    /// Grass, Welcome and any unlisted world type get the summer tint.
    /// </summary>
    Color GetTintFromVisualStyle( StageInfo.WORLD_TYPE style )
    {
        switch ( style )
        {
            case StageInfo.WORLD_TYPE.Winter:
                return HangarParameters.Instance._hangarTintWinter;
            case StageInfo.WORLD_TYPE.Desert:
                return HangarParameters.Instance._hangarTintEgypt;
            case StageInfo.WORLD_TYPE.Future:
                return HangarParameters.Instance._hangarTintFuture;
            case StageInfo.WORLD_TYPE.Grass:
            case StageInfo.WORLD_TYPE.Welcome:
            default:
                return HangarParameters.Instance._hangarTintSummer;
        }
    }

    private int GetSpriteFromState( State state )
    {
        switch ( state )
        {
            case State.InConstruction:
                return HangarParameters.Instance.HangarUnderConstruction;
            case State.Unlocked:
                return HangarParameters.Instance.HangarUnlocked;
            case State.Locked:
            default:
                return HangarParameters.Instance.HangarLocked;
        }
    }

    private int GetStageTypeSprite( StageType type )
    {
        switch ( type )
        {
            case StageType.Challenge:
                return HangarParameters.Instance.HangarChallenge;
            case StageType.Boss:
                return HangarParameters.Instance.HangarBoss;
            case StageType.Normal:
            case StageType.Treasure:
            default:
                return HangarParameters.Instance.HangarUnlocked;
        }
    }

    /// <summary>
    /// Returns null when the hangar is not a connection or when its curve had too few points to
    /// make a line.
    /// </summary>
    public VectorLine GetHangarConnection( Hangar endHangar )
    {
        if ( connectionLines.ContainsKey( endHangar ) )
        {
            return connectionLines[endHangar];
        }
        return null;
    }

    /// <summary>
    /// While selected, the hangar's own renderer is hidden, and the selection marker plays an
    /// animation chosen by stage type.
    /// </summary>
    public void SetSelected( bool select )
    {
        selectedObject.SetActive( select );
        if ( select )
        {
            hangarFlag.SetSprite( hangarFlagSelectedSprite );
            selectAnimation.Play( StageInfo.LevelType == StageType.Boss ? "HangarActiationBoss" : StageInfo.LevelType == StageType.Challenge ? "HangarActiationChallenge" : "HangarActiationNormal" );
            renderer.enabled = false;
        }
        else
        {
            hangarFlag.SetSprite( hangarFlagNormalSprite );
            renderer.enabled = true;
        }
    }

    /// <summary>
    /// Saves the open flag before animating, so the badge stays open after a reload even if
    /// BossLock was never created.
    /// </summary>
    public void OpenBossLock()
    {
        HPlayerPrefs.SetInt( string.Format( "HangarBoss_{0}_open", StageInfo.SceneName ), 1 );
        HPlayerPrefs.Save();

        if ( BossLock != null )
        {
            BossLock.SetActive( true );
            BossLock.GetComponent<tk2dUISpriteAnimator>().Play( "StarbaUnlock" );
        }
    }

    /// <summary>
    /// Each end point is where a ray from one hangar's center toward the other hits the other's
    /// colliders, so lines meet the borders rather than the centers. Each target must appear only
    /// once, because Dictionary.Add throws on a repeated key.
    /// </summary>
    private void BuildConnections()
    {
        foreach ( var h in connectedHangars )
        {
            if ( h == null )
            {
                continue;
            }

            Vector3 start = transform.position;
            Vector3 end = h.transform.position;

            // The start point lands on the target's border and the end point on this hangar's
            // border, so the curve runs from the target back toward this hangar.
            start = GetCollisionBorder( start, h.transform );
            end = GetCollisionBorder( end, transform );


            float zLevel = HangarParameters.Instance.LineZLevel;
            start.z = zLevel;
            end.z = zLevel;
            
            var points = MakeCurve( start, end );

            // Curves with two or fewer kept points are dropped, so that target gets no line and no
            // dictionary entry.
            if ( points.Length > 2 )
            {
                VectorPoints line = new VectorPoints( string.Format( "{0}_{1}",
                    name, h.name ),
                    points, HangarParameters.Instance.hangarLineMaterial, 15.0f );
                line.layer = 11;
                line.textureScale = 1;
                line.Draw3D();
                // Parented to this hangar, so the line moves with it and is destroyed with it.
                line.vectorObject.transform.parent = transform; 

                // Little adjustment to z position for lines
                line.vectorObject.transform.localPosition = new Vector3( line.vectorObject.transform.localPosition.x, line.vectorObject.transform.localPosition.y, -4 );

                connectionLines.Add( h, line );
            }
        }
    }

    /// <summary>
    /// Turns on the target's colliders child only for the duration of a ray cast on layer 14, and
    /// turns it off again on both paths. If the ray hits nothing, the target's center is returned.
    /// </summary>
    private Vector3 GetCollisionBorder( Vector3 start, Transform endHangar )
    {
        GameObject endHangarCollision = endHangar.FindChild( "colliders" ).gameObject;
        endHangarCollision.SetActive( true );

        RaycastHit hit;
        if ( Physics.Raycast( start, ( endHangar.position - start ).normalized, out hit, Mathf.Infinity, 1 << 14 ) )
        {
            endHangarCollision.SetActive( false );
            return hit.point;
        }

        endHangarCollision.SetActive( false );
        return endHangar.transform.position;
    }

    /// <summary>
    /// Samples Parabola in t steps of 0.02 until t passes 1 or a sample comes within 0.1 of
    /// anchor2. It keeps only samples more than 0.75 away from the last kept one. lastPos starts at
    /// the origin, so a first sample within 0.75 of the origin is skipped.
    /// </summary>
    private Vector3[] MakeCurve( Vector3 anchor1, Vector3 anchor2 )
    {
        List<Vector3> list = new List<Vector3>();

        float t = 0.0f;
        var done = false;
        var lastPos = Vector3.zero;

        while ( !done )
        {
            Vector3 pos = Parabola( anchor1, anchor2, 1.5f, t );

            if ( Vector3.Distance( pos, lastPos ) > 0.75 )
            {
                list.Add( pos );
                lastPos = pos;
            }

            t += 0.02f;

            if ( Vector3.Distance( pos, anchor2 ) < 0.1f || t > 1.0f )
            {
                done = true;
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Straight interpolation plus a hump of (1 - (2t - 1)^2) * height, which is zero at both ends
    /// and full height at t = 0.5. With height 1.5, t = 0.25 lifts the point by 1.125.
    /// </summary>
    private Vector3 Parabola( Vector3 start, Vector3 end, float height, float t )
    {
        float fromMiddle = ( t * 2.0f ) - 1.0f;
        var result = ( start + ( t * ( end - start ) ) );
        result.y += ( -( fromMiddle * fromMiddle ) + 1 ) * height;
        return result;
    }
}
