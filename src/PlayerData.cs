using UnityEngine;
using System.Collections.Generic;
using RENROREX.Signals;

/*
 * Flow of a coin from being collected to user account:
 * 
 * CoinCollected is sent by the hud engine (when collected)
 * UpcomingCoinsAdd is called and upcoming count is increased by one
 * CoinsChanged is sent (so UI can visualize the coin count change)
 * 
 * When UI has visualized this, it sends CoinsLost, when crashed or
 * UpcomingCoinsClear is called. UpcomingCoinsClear sends CoinsChanged
 * (so UI can remove the lost coins at hand) and resets the upcoming coins
 * to zero.
 * 
 * When UI has visualized this, it sends CoinsSaved when reached checkpoint
 * or level end. UpcomingCoinsSaved is called and added upcoming coins to
 * account coins. CoinsChanged is sent (again, so UI can visualize this)
 * Upcoming coins are reset to 0.
 * 
 * Possibilities to send out more specific messages here
 */

public class PlayerData : MonoBehaviour, IChainListener {
	/// <summary>
	/// Holds coin and bolt balances, saved to HPlayerPrefs after each change, plus coins collected
	/// since the last checkpoint.
	/// </summary>
	const int START_COIN_COUNT = 1;
	const int START_POWERUP_COUNT = 0;
	const string PREFS_COINCOUNT = "PlayerDataCoinCount";
	/// <summary>
	/// The key is used as spelled; changing it would lose saved bolt counts.
	/// </summary>
	const string PREFS_POWERUPCOUNT = "PlayerDataPowerUpCoun";
	int m_coinCount = 0;
	int m_upcomingCoins = 0;
	int m_coinsPerUpcomingCoin = 1;
	int m_powerUpCount = 0;
	
	static PlayerData m_instance = null;
	
	 CoinsUI m_coinsUI;
	
	private BubbleSignal _dataSignal;
	
	public static PlayerData Instance { get { 
			return m_instance;
		} }
	
	public int CoinCount { get { 
			return m_coinCount; } }
	
	public int PowerUpCount { get { 
			return m_powerUpCount;
		} }
	
	void AddPowerUps(int count) {
		m_powerUpCount += count;
		if(m_coinsUI != null)
		{m_coinsUI.ShowBolts(UIController.Instance.CurrentState!=UIController.MenuState.Ingame);}
		Save();
	}
	
	void ConsumePowerUps(int count) {
		// Not clamped, so the count can go negative.
		m_powerUpCount -= count;
		if(m_coinsUI != null)
		{m_coinsUI.ShowBolts(true);}
		Save();
	}
	
	void AddCoins(int count) {
		m_coinCount += count;
		if(m_coinsUI != null)
		{m_coinsUI.ShowCoins(false, CoinsUI.CoinsState.Normal, count);}
		Save();
		
		_dataSignal.Dispatch(new CoinCountChanged());
	}
	
	public int UpcomingCoinCount { get { 
			return m_upcomingCoins;
		} }
	
	void UpcomingCoinsAdd(int value = 1) {
		m_upcomingCoins += value;
		if(m_coinsUI != null)
		{m_coinsUI.ShowCoins(false, CoinsUI.CoinsState.Normal);}
	}
	
	void UpcomingCoinsClear() {
		if(m_upcomingCoins > 0)
		{
		_dataSignal.Dispatch(new CoinsLost(m_upcomingCoins));
		m_upcomingCoins = 0;
		if(m_coinsUI != null)
		{m_coinsUI.ShowCoins(true, CoinsUI.CoinsState.Crash);}
		}
	}

	void UpcomingCoinsSaved() {
		if( m_upcomingCoins > 0)
		{
		// Example: 5 upcoming coins with 2 coins per collection add 10.
		m_coinCount += m_upcomingCoins * m_coinsPerUpcomingCoin;
		m_upcomingCoins = 0;
		Save();
		if(m_coinsUI != null) 
		{m_coinsUI.ShowCoins(true, CoinsUI.CoinsState.Collect);}
		}

	}	
	
	void CoinsUsed(int value = 1) {
		// Purchases the balance cannot cover are refused and reported to Flurry instead of going
		// negative.
		if(m_coinCount >= value)
		{
			m_coinCount -= value;
			Save();
			if(m_coinsUI != null)
			{ 
				m_coinsUI.ShowCoins(true, CoinsUI.CoinsState.Lose, -1*value);
			}
		}
		else
		{
			Debug.LogError("Using coins but balance is not enough! (" + m_coinCount + " < " + value + ")");
			string eventName = "InvalidPurchaseMade";
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("coinCount", m_coinCount.ToString());
			parameters.Add("value", value.ToString());
			FlurryBinding.logEventWithParameters(eventName, parameters, false);
		}
	}	
	// Use this for initialization
	void Start () {
		
		Load();
		// Looked up once; a missing CoinsUI just skips the display updates.
		m_coinsUI = (CoinsUI) GameObject.FindObjectOfType(typeof(CoinsUI));

	}

	void Awake() {
		// Only the first instance survives scene loads; later copies destroy themselves.
		if(m_instance != null && m_instance != this) {
			Destroy(gameObject);
			return;
		}
		
		m_instance = this;
		_dataSignal = new BubbleSignal(transform);
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Load() {
		int startCoins = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("config.startCoinCount", START_COIN_COUNT);
		m_coinsPerUpcomingCoin = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("config.coinsPerCollection", m_coinsPerUpcomingCoin);
		// Saved balance wins over the configured start count, which only applies to a new player.
		m_coinCount = HPlayerPrefs.GetInt(PREFS_COINCOUNT, startCoins);
		m_powerUpCount = HPlayerPrefs.GetInt(PREFS_POWERUPCOUNT, START_POWERUP_COUNT);
		// Reloading on a new stage discards unsaved coins.
		m_upcomingCoins = 0;
		
		_dataSignal.Dispatch(new PlayerDataLoaded());
	}

	void Save() {
		HPlayerPrefs.SetInt(PREFS_COINCOUNT, m_coinCount);
		HPlayerPrefs.SetInt(PREFS_POWERUPCOUNT, m_powerUpCount);
		HPlayerPrefs.Save();
	}

	public void Listen<T>(T message) {
		if(message is NewStageLoaded) {
			Load();
		}
		else if(message is CheckpointBought) {
			CheckpointBought m = message as CheckpointBought;
			// A checkpoint unlocked by watching an ad costs nothing.
			if(!m.AddWatched)
			{
				CoinsUsed(m.Checkpoint.Price);
			}
		}
		else if(message is PlaneCrashed || message is RestartFromCheckpoint || message is StageReset) {
			UpcomingCoinsClear();
		}
		else if(message is WorldUnlocked) {
			WorldUnlocked m = message as WorldUnlocked;
			CoinsUsed(m.Cost);
		}
		else if(message is LevelBought) {
			LevelBought m = message as LevelBought;
			CoinsUsed(m.Cost);
		}
		else if (message is BuyPowerUp) {
			BuyPowerUp m = message as BuyPowerUp;
			CoinsUsed(m.Cost);
		}
		else if(message is CoinCollected) {
			CoinCollected m = message as CoinCollected;
			if(!m.Coin.IsCollected) {
				// Magnet level 3 or higher doubles each coin.
				UpcomingCoinsAdd(m.CoinMagnetLevel < 3 ? 1 : 2);
			}
		}
		else if(message is CheckpointLanded) {
			CheckpointLanded m = message as CheckpointLanded;
			if(m_upcomingCoins > 0) {
				// The saved signal is sent before the count is reset so it carries the number.
				_dataSignal.Dispatch(new CoinsSaved(m_upcomingCoins, m.Checkpoint));
				UpcomingCoinsSaved();
			}
		}
		else if(message is CoinsRegeneratedSave) {
			CoinsRegeneratedSave m = message as CoinsRegeneratedSave;
			AddCoins(m.Count);
		}
		else if(message is AchievementRewardCollected) {
			AchievementRewardCollected m = message as AchievementRewardCollected;
			if(m.achievement.Reward > 0)
			{
				AddCoins(m.achievement.Reward);
			}
		}
		else if(message is ShopBuySuccess)
		{
			ShopBuySuccess m = message as ShopBuySuccess;
			switch(m.Item)
			{
			case ShopBuy.SHOP_ITEM.coins1:
				AddCoins(10);
				break;
			case ShopBuy.SHOP_ITEM.coins2:
				AddCoins(50);
				break;
			case ShopBuy.SHOP_ITEM.bolts1:
				AddPowerUps(10);
				break;
			case ShopBuy.SHOP_ITEM.bolts2:
				AddPowerUps(50);
				break;
			case ShopBuy.SHOP_ITEM.bundle1:
				AddCoins(20);
				AddPowerUps(20);
				break;
			case ShopBuy.SHOP_ITEM.bundle2:
				AddCoins(100);
				AddPowerUps(100);
				break;
			}
		}
		else if(message is FlightInstructorActivate){
			CoinsUsed(1); 
		}
		else if(message is RetriesBought){
			CoinsUsed(1); 
		}
		else if(message is ConsumePowerUp) {
			ConsumePowerUps(1);
		}
		else if(message is PowerUpCollected) {
			AddPowerUps(1);
		}
		else if(message is TreasureCollected)
		{
			TreasureCollected m = message as TreasureCollected;
			AddCoins(m.Coins);
			AddPowerUps(m.Bolts);
		}
	}
}
