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

/// <summary>
/// Event triggered when an achievement has been completed
/// </summary>
public class AchievementCompleted
{
    private RENROREX.Achievements.Achievement _completedAchievement;

    public AchievementCompleted(RENROREX.Achievements.Achievement achievement)
    {
        _completedAchievement = achievement;
    }

    public RENROREX.Achievements.Achievement CompletedAchievement
    {
        get { return _completedAchievement; }
    }
}

/// <summary>
/// Event triggered when the reward of a completed achievement has been collected
/// </summary>
public class AchievementRewardCollected
{
    private RENROREX.Achievements.Achievement _achievement;

    public AchievementRewardCollected(RENROREX.Achievements.Achievement achievement)
    {
        _achievement = achievement;
    }

    public RENROREX.Achievements.Achievement achievement
    {
        get { return _achievement; }
    }
}

/// <summary>
/// Events triggered by the answer to the app rating prompt
/// </summary>
public class AppratingAccepted
{
    public AppratingAccepted()
    {
    }
}

public class AppratingDeclined
{
    public AppratingDeclined()
    {
    }
}

public class AppratingRemindLater
{
    public AppratingRemindLater()
    {
    }
}

/// <summary>
/// Event triggered when a coin has been touched by the plane; the coin is banked at the next
/// checkpoint.
/// </summary>
public class CoinCollected
{
    private Collectables _coin;
    private int _coinMagnetLevel;

    public CoinCollected(Collectables coin, int coinMagnetLevel)
    {
        _coin = coin;
        _coinMagnetLevel = coinMagnetLevel;
    }

    public Collectables Coin
    {
        get { return _coin; }
    }

    public int CoinMagnetLevel
    {
        get { return _coinMagnetLevel; }
    }
}

/// <summary>
/// Event triggered when a branded coin has been touched by the plane. The magnet level is given by
/// the sender, but only the coin is read.
/// </summary>
public class BrandedCoinCollected
{
    private Collectables _coin;

    public BrandedCoinCollected(Collectables coin, int coinMagnetLevel)
    {
        _coin = coin;
    }

    public Collectables Coin
    {
        get { return _coin; }
    }
}

/// <summary>
/// Event triggered when the bonus of a branded stage has been collected
/// </summary>
public class BrandedBonusCollected
{
    public BrandedBonusCollected()
    {
    }
}

/// <summary>
/// Event triggered when the coin balance of PlayerData has changed
/// </summary>
public class CoinCountChanged
{
    public CoinCountChanged()
    {
    }
}

/// <summary>
/// Event triggered when the coins collected since the last checkpoint are lost
/// </summary>
public class CoinsLost
{
    private int _count;

    public CoinsLost(int count)
    {
        _count = count;
    }

    public int Count
    {
        get { return _count; }
    }
}

/// <summary>
/// Event triggered when the coins collected since the last checkpoint are banked on landing
/// </summary>
public class CoinsSaved
{
    private int _count;
    private safezone _checkpoint;

    public CoinsSaved(int count, safezone checkpoint)
    {
        _count = count;
        _checkpoint = checkpoint;
    }

    public int Count
    {
        get { return _count; }
    }

    public safezone Checkpoint
    {
        get { return _checkpoint; }
    }
}

/// <summary>
/// Asks CoinRegenerator to work out the coins regenerated while the game was away
/// </summary>
public class CoinsRegenerateCheckReady
{
    public CoinsRegenerateCheckReady()
    {
    }
}

/// <summary>
/// Event triggered when regenerated coins are ready to be collected. The count is given by the
/// sender, but listeners only need the event.
/// </summary>
public class CoinsRegenerated
{
    public CoinsRegenerated(int count)
    {
    }
}

/// <summary>
/// Asks CoinRegenerator to pay out the regenerated coins
/// </summary>
public class CoinsRegeneratedCollect
{
    public CoinsRegeneratedCollect()
    {
    }
}

/// <summary>
/// Carries the coins to add to the balance
/// </summary>
public class CoinsRegeneratedSave
{
    private int _count;

    public CoinsRegeneratedSave(int count)
    {
        _count = count;
    }

    public int Count
    {
        get { return _count; }
    }
}

/// <summary>
/// Event triggered when a treasure has been opened on the wheel of fortune
/// </summary>
public class TreasureCollected
{
    private int _coins;
    private int _bolts;

    public TreasureCollected(int coins, int bolts)
    {
        _coins = coins;
        _bolts = bolts;
    }

    public int Coins
    {
        get { return _coins; }
    }

    public int Bolts
    {
        get { return _bolts; }
    }
}

/// <summary>
/// Event triggered when a bolt has been touched by the plane. The bolt is given by the sender, but
/// listeners only need the event.
/// </summary>
public class PowerUpCollected
{
    public PowerUpCollected(Collectables bolt)
    {
    }
}

/// <summary>
/// Event triggered when a power-up has been bought with coins
/// </summary>
public class BuyPowerUp
{
    private PowerUpType _type;
    private int _cost;

    public BuyPowerUp(PowerUpType type, int cost)
    {
        _type = type;
        _cost = cost;
    }

    public PowerUpType Type
    {
        get { return _type; }
    }

    public int Cost
    {
        get { return _cost; }
    }
}

/// <summary>
/// Event triggered when a bolt is spent on a power-up, which enables it for the stage
/// </summary>
public class ConsumePowerUp
{
    private PowerUpType _type;

    public ConsumePowerUp(PowerUpType type)
    {
        _type = type;
    }

    public PowerUpType Type
    {
        get { return _type; }
    }
}

/// <summary>
/// Event triggered when a power-up upgrade has been chosen
/// </summary>
public class PowerUpUpgraded
{
    private PowerUpType _type;

    public PowerUpUpgraded(PowerUpType type)
    {
        _type = type;
    }

    public PowerUpType Type
    {
        get { return _type; }
    }
}

/// <summary>
/// Event triggered when PowerUpManager has reset the power-up levels
/// </summary>
public class ResetPowerUps
{
    public ResetPowerUps()
    {
    }
}

/// <summary>
/// Event triggered when the plane has been put back at its checkpoint
/// </summary>
public class PlaneReset
{
    private Vector3 _position;

    public PlaneReset(Vector3 position)
    {
        _position = position;
    }

    public Vector3 Position
    {
        get { return _position; }
    }
}

public class PlaneStartsFlying
{
    public PlaneStartsFlying()
    {
    }
}

/// <summary>
/// Event triggered when the plane hits something while the rubber plane has lives left
/// </summary>
public class RubberPlaneHit
{
    public RubberPlaneHit()
    {
    }
}

public class FlightInstructorActivate
{
    public FlightInstructorActivate()
    {
    }
}

/// <summary>
/// Carries the stage progress of a saved game
/// </summary>
public class LoadedSave
{
    public LoadedSave(bool stageActive, float stageDistance, float flightDistance, int crashes)
    {
        StageActive = stageActive;
        StageDistance = stageDistance;
        FlightDistance = flightDistance;
        Crashes = crashes;
    }

    public bool StageActive { get; private set; }

    public float StageDistance { get; private set; }

    public float FlightDistance { get; private set; }

    public int Crashes { get; private set; }
}

/// <summary>
/// Event triggered when the last stage of the game has been finished
/// </summary>
public class LastStagePassed
{
    private bool _allPlayed;

    public LastStagePassed(bool allPlayed)
    {
        _allPlayed = allPlayed;
    }

    public bool AllPlayed
    {
        get { return _allPlayed; }
    }
}

/// <summary>
/// Event triggered when a world has been unlocked with coins
/// </summary>
public class WorldUnlocked
{
    private int _cost;

    public WorldUnlocked(int cost)
    {
        _cost = cost;
    }

    public int Cost
    {
        get { return _cost; }
    }
}

/// <summary>
/// Event triggered when more tries of a challenge stage have been bought
/// </summary>
public class RetriesBought
{
    public RetriesBought()
    {
    }
}

/// <summary>
/// Event triggered when PlayerData has loaded its balances
/// </summary>
public class PlayerDataLoaded
{
    public PlayerDataLoaded()
    {
    }
}

/// <summary>
/// Event triggered when Settings have been saved
/// </summary>
public class SettingsChanged
{
    public SettingsChanged()
    {
    }
}

public class NotificationCreated
{
    public NotificationCreated()
    {
    }
}

/// <summary>
/// Event triggered when a link is opened from a button
/// </summary>
public class OpenLink
{
    private string _url;
    private string _button;
    private string _destination;

    public OpenLink(string url, string button, string destination)
    {
        _url = url;
        _button = button;
        _destination = destination;
    }

    public string Url
    {
        get { return _url; }
    }

    public string Button
    {
        get { return _button; }
    }

    public string Destination
    {
        get { return _destination; }
    }
}

/// <summary>
/// Asks the shop to buy an item from the store
/// </summary>
public class ShopBuy
{
    public enum SHOP_ITEM
    {
        coins1,
        coins2,
        bolts1,
        bolts2,
        bundle1,
        bundle2
    }

    /// <summary>
    /// Item names, in the order of SHOP_ITEM. A store product id is a prefix plus one of these, and
    /// product ids are matched with Contains, so no name may contain another.
    /// </summary>
    public static string[] SHOP_ITEM_NAME = { "coins1", "coins2", "bolts1", "bolts2", "bundle1", "bundle2" };

    private SHOP_ITEM _item;

    public ShopBuy(SHOP_ITEM item)
    {
        _item = item;
    }

    public string GetItemName()
    {
        return SHOP_ITEM_NAME[(int)_item];
    }
}

/// <summary>
/// Event triggered when a store purchase has been paid and its voucher redeemed
/// </summary>
public class ShopBuySuccess
{
    private ShopBuy.SHOP_ITEM _item;
    private string _voucherId;
    private string _receiptId;

    /// <summary>
    /// The item is found from its name in ShopBuy.SHOP_ITEM_NAME; an unknown name gives no
    /// SHOP_ITEM value.
    /// </summary>
    public ShopBuySuccess(string itemName, string voucherId, string receiptId)
    {
        _item = (ShopBuy.SHOP_ITEM)System.Array.IndexOf(ShopBuy.SHOP_ITEM_NAME, itemName);
        _voucherId = voucherId;
        _receiptId = receiptId;
    }

    public ShopBuy.SHOP_ITEM Item
    {
        get { return _item; }
    }

    public string VoucherId
    {
        get { return _voucherId; }
    }

    public string ReceiptId
    {
        get { return _receiptId; }
    }
}

/// <summary>
/// Event triggered when a store purchase has ended without success
/// </summary>
public class ShopBuyEnded
{
    public ShopBuyEnded()
    {
    }
}

/// <summary>
/// Events triggered by the rewarded video ads
/// </summary>
public class StartWatchingRewardVideo
{
    public StartWatchingRewardVideo()
    {
    }
}

public class RewardVideoCancelled
{
    public RewardVideoCancelled()
    {
    }
}

public class RewardVideoClicked
{
    public RewardVideoClicked()
    {
    }
}

public class RewardVideoEnded
{
    public RewardVideoEnded()
    {
    }
}

public class RewardVideoCompleted
{
    public RewardVideoCompleted()
    {
    }
}

public class SkynestBannerClicked
{
    public SkynestBannerClicked()
    {
    }
}

public class SkynestInterstitialHidden
{
    public SkynestInterstitialHidden()
    {
    }
}

/// <summary>
/// Event triggered when the local user has signed in to the game service
/// </summary>
public class GameCenterLoggedIn
{
    private string _localUserId;

    public GameCenterLoggedIn(string localUserId)
    {
        _localUserId = localUserId;
    }

    public string LocalUserId
    {
        get { return _localUserId; }
    }
}

public class SocialFriendsConnected
{
    public SocialFriendsConnected()
    {
    }
}

public class SocialFriendsDisconnected
{
    public SocialFriendsDisconnected()
    {
    }
}

public class SocialFriendsRefreshed
{
    public SocialFriendsRefreshed()
    {
    }
}

public class InviteToFacebook
{
    public InviteToFacebook()
    {
    }
}

/// <summary>
/// Events triggered by Leaderboards while it fetches the scores of a stage. The stage and board are
/// given by the sender, but listeners only need the event.
/// </summary>
public class LeaderboardFetchStart
{
    public LeaderboardFetchStart(string stageId, Leaderboards.BoardType type)
    {
    }
}

public class LeaderboardFetchSuccess
{
    public LeaderboardFetchSuccess(string stageId, Leaderboards.BoardType type)
    {
    }
}

public class LeaderboardFetchFailed
{
    public LeaderboardFetchFailed()
    {
    }
}
