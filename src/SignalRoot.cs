using UnityEngine;
using StageSignal = RENROREX.Signals.BubbleSignal;

/// <summary>
/// Kept across scene loads by DontDestroyOnLoad.
/// </summary>
public class SignalRoot : MonoBehaviour {

    void Start () {
        DontDestroyOnLoad(this.gameObject);
    }

    void Update () {
    }
}

/// <summary>
/// Event triggered when a crash occurs
/// </summary>
public class PlaneCrashed
{
    private Vector3 _crashPosition;
	
	/// <summary>
	/// The crash count is unsigned, so it is never negative.
	/// </summary>
	public PlaneCrashed(Vector3 crashPosition, uint crashCount)
	{
	    _crashPosition = crashPosition;
	    CrashCount = crashCount;
	}

    public Vector3 CrashPosition
    {
        get { return _crashPosition; }
    }

    public uint CrashCount { get; private set; }

}

public class CheckpointReached
{
    private safezone _checkpoint;
    private Vector3 _checkpointPosition;

    public CheckpointReached(safezone s, Vector3 pos)
    {
        _checkpoint = s;
        _checkpointPosition = pos;
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }

    public Vector3 CheckpointPosition
    {
        get { return _checkpointPosition; }
    }
}

public class CheckpointLanded
{
    private safezone _checkpoint;
    private safezone _checkpointLast;

    public CheckpointLanded(safezone s, safezone last)
    {
        _checkpoint = s;
        _checkpointLast = last;
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }

    public safezone CheckpointLast
    {
        get { return _checkpointLast; }
    }
}

/// <summary>
/// AddWatched reports the withAdd flag given when the checkpoint was bought.
/// </summary>
public class CheckpointBought
{
    private safezone _checkpoint;
    private bool _withAdd;

    public CheckpointBought(safezone s, bool withAdd)
    {
        _checkpoint = s;
        _withAdd = withAdd;
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }

    public bool AddWatched
    {
        get { return _withAdd; }
    }
}

public class CheckpointRewardWathed
{
    private safezone _checkpoint;

    public CheckpointRewardWathed(safezone s)
    {
        _checkpoint = s;
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }
}

public class CheckpointOpened
{
    private safezone _checkpoint;

    public CheckpointOpened(safezone s)
    {
        _checkpoint = s;
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }
}

public class LevelBought
{
    private int _cost;
    private string _stageId;

    public LevelBought(int c, string stage)
    {
        _stageId = stage;
        _cost = c;
    }

    public int Cost
    {
        get { return _cost; }
    }

    public string StageId
    {
        get { return _stageId; }
    }
}

public class OpenBuyMenuForCheckpoint
{
    private safezone _checkpoint;

    public OpenBuyMenuForCheckpoint(safezone s)
    {
        _checkpoint = s;
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }
}

/// <summary>
/// Event triggered when StageManager is reseting the stage
/// </summary>
public class StageReset
{
    /// <summary>
    /// The stage info is looked up when the event is created, so StageManager.Instance must exist.
    /// </summary>
    public StageReset(string id)
    {
        Info = StageManager.Instance.GetStageInfo(id);
    }

    public StageInfo Info { get; private set; }
}

/// <summary>
/// Event triggered when restarting from a checkpoint
/// </summary>
public class RestartFromCheckpoint
{
    public RestartFromCheckpoint(UIController.MenuState state)
    {
        State = state;
    }

    public UIController.MenuState State { get; private set; }
}

public class StageRecordsLoaded
{
    public StageRecordsLoaded()
    {
    }
}

public class StageSelected
{
    public StageSelected()
    {
    }
}

public class StageFinishedPlayMusic
{
    public StageFinishedPlayMusic()
    {
    }
}

public class StageFinishedToMenu
{
    public StageFinishedToMenu()
    {
    }
}

/// <summary>
/// Event triggered when a stage has been finished
/// </summary>
public class StageFinished
{
    /// <summary>
    /// As with StageReset, the stage info is resolved when the event is constructed.
    /// </summary>
    public StageFinished(string id)
    {
        Info = StageManager.Instance.GetStageInfo(id);
    }
    public StageInfo Info { get; private set; }
}

/// <summary>
/// Event triggered when StageManager is loading a new stage
/// </summary>
public class NewStageLoading
{
    private string _stageId;

    public NewStageLoading(string id)
    {
        _stageId = id;
    }

    public string StageId
    {
        get { return _stageId; }
    }
}

/// <summary>
/// Event triggered when StageManager has loaded a new stage
/// </summary>
public class NewStageLoaded
{
    private GameObject _stageRoot;

    /// <summary>
    /// Carries the root object of the loaded stage together with its info.
    /// </summary>
    public NewStageLoaded(GameObject stageRoot, StageInfo info)
    {
        _stageRoot = stageRoot;
        Info = info;
    }

    public StageInfo Info { get; private set; }

    public GameObject StageRoot
    {
        get { return _stageRoot; }
    }

}


/// <summary>
/// Event triggered when menu item has been turned visible for UIController.MenuState
/// </summary>
public class MenuVisible
{
    private UIController.MenuState _state;

    public MenuVisible(UIController.MenuState state)
    {
        _state = state;
    }

    public UIController.MenuState State
    {
        get { return _state; }
    }
}
