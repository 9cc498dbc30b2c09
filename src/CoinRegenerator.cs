/*
 * Regenerates coins over real time while the game is closed or running. The start of the current
 * period is a DateTime binary value in m_time, written to HPlayerPrefs on pause, quit and collect.
 * On CoinsRegenerateCheckReady, CalculateRegeneration counts whole periods since the stored stamp,
 * up to COINS_REGEN_MAX, and dispatches CoinsRegenerated. Update then counts m_timer down each
 * frame, shows a countdown or a count in the shop, and adds a coin at zero.
 * CoinsRegeneratedCollect turns m_gainedCoins into a CoinsRegeneratedSave signal and restarts the
 * period.
 */
using UnityEngine;
using System;
using RENROREX.Signals;


public class CoinRegenerator : MonoBehaviour, IChainListener
{
	private const string REGEN_PREFIX = "CoinTimer";
	
	private const string REGEN_BOOSTER = REGEN_PREFIX + "_boosteri";
		
	
	//at ms
	private long COIN_REGEN_TIME = 1000 * 60 * 60 * 8;

	/// <summary>
	/// Cap on coins held before collection; both CalculateRegeneration and Update stop counting
	/// once it is reached.
	/// </summary>
	private int COINS_REGEN_MAX = 1;
	
	/// <summary>
	/// Applied only at collection, as the multiplier in the CoinsRegeneratedSave amount.
	/// </summary>
	private int COINS_PER_REGEN = 1;
	
	private ScreenShop m_shop;
	/// <summary>
	/// Period start as a DateTime.ToBinary value; StoreTimer is the only place it reaches prefs.
	/// </summary>
	private long m_time;
	/// <summary>
	/// Scales the period length, which is always COIN_REGEN_TIME * m_booster, so a value of 0.5
	/// halves each wait.
	/// </summary>
	private float m_booster = 1;
	private BubbleSignal _regenSignal;
	/// <summary>
	/// Seconds left in the current period.
	/// </summary>
	private float m_timer;	
	/// <summary>
	/// Until the first check message arrives, resuming from pause does not recalculate.
	/// </summary>
	private bool m_regenerateCheckReady = false;
	private int m_gainedCoins = 0;
	/// <summary>
	/// Cleared while the in-game menu shows, so Update stops pushing text to the shop.
	/// </summary>
	private bool m_updateEtaText = true;
	
	private RENROREX.GuiTimer _GUItimer;
	
	private void Awake( ) 
	{							
		COIN_REGEN_TIME = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("config.coinRegenTime", (int)COIN_REGEN_TIME);
		COINS_REGEN_MAX = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("config.coinsRegenMax", COINS_REGEN_MAX);
		COINS_PER_REGEN = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("config.coinsPerRegen", COINS_PER_REGEN);
		// m_timer counts seconds while COIN_REGEN_TIME is milliseconds.
		m_timer = COIN_REGEN_TIME / 1000f;
		// The period runs from the saved time, or from now for a new player, so a pause or quit
		// before the first check does not save a zero time.
		m_time = Convert.ToInt64(HPlayerPrefs.GetString(REGEN_PREFIX, DateTime.Now.ToBinary().ToString()));
		_regenSignal = new BubbleSignal( transform );	
		m_booster = HPlayerPrefs.GetFloat(REGEN_BOOSTER, 1);
		
	}
	
	private void Start()
	{
		_GUItimer = new RENROREX.GuiTimer();
	}



	//Save timer when application is in background
	private void OnApplicationPause(bool paused)
	{
		if( paused == true)
		{					
			StoreTimer();			
		}
		else if(m_regenerateCheckReady == true)
		{
			CalculateRegeneration();
		}
	}
	
	private void OnApplicationQuit ()
	{
		StoreTimer();
	}
	
	private void StoreTimer()
	{
		// The stamp goes through DateTime and back to its binary string; Save flushes so the value
		// survives if the app is killed in the background.
		HPlayerPrefs.SetString (REGEN_PREFIX, DateTime.FromBinary(m_time).ToBinary().ToString());
		HPlayerPrefs.Save ();
	}
	
	private void CalculateRegeneration()
	{
		if( HPlayerPrefs.HasKey( REGEN_PREFIX ) == false )
		{			
			CreateNotification(( ( COIN_REGEN_TIME / 1000f) * m_booster));
		}
		
		// At the cap, no elapsed time is counted and the stored stamp stays as it was; only the
		// timer resets to a full period.
		if(m_gainedCoins == COINS_REGEN_MAX)
		{
			m_timer = ( ( COIN_REGEN_TIME / 1000f) * m_booster);
			return;
		}
		
		//get time from player prefs as long		
		long storedTime = Convert.ToInt64(HPlayerPrefs.GetString(REGEN_PREFIX, DateTime.Now.ToBinary().ToString()));
		
		var periodStart = DateTime.FromBinary(storedTime);
		var now = DateTime.Now;
			
		var regeneratedCoins = 0;

					
		// Steps one period at a time from the stored time, capped at COINS_REGEN_MAX. With 8 h
		// periods, max 1 and 20 h away, regeneratedCoins is 1.
		while( regeneratedCoins < COINS_REGEN_MAX && (now - periodStart).TotalMilliseconds > (COIN_REGEN_TIME * m_booster))
		{
			regeneratedCoins ++;
			periodStart = periodStart.AddMilliseconds( COIN_REGEN_TIME * m_booster);		
		}
		
		
		// At the cap the leftover time is dropped and the next period starts now; below it, the
		// partial period carries over.
		if(regeneratedCoins == COINS_REGEN_MAX)
		{
			periodStart = now;
		}
		
		m_time = Convert.ToInt64(periodStart.ToBinary().ToString());	
		

			// Example with 8 h periods, booster 1, cap 3 and 20 h away: two steps leave
			// periodStart 16 h on, span is 4 h, so m_timer is 28800 - 14400 = 14400 s.
			TimeSpan span = now - periodStart;
			m_timer = ( COIN_REGEN_TIME / 1000f) * m_booster - Convert.ToSingle( span.TotalSeconds );
		
		
		if( regeneratedCoins > 0)
		{			
			Utils.DebugLog("Regenerated " + regeneratedCoins + " coins, next regen after " + m_timer + " sec");
			
			// Replaces the count rather than adding to it.
			m_gainedCoins = regeneratedCoins;			
			
			_regenSignal.Dispatch( new CoinsRegenerated( regeneratedCoins ));
		}
	}
	
	private void CreateNotification(float time)
	{
	}
	
	private void Update()
	{		
		float delta = _GUItimer.Delta;
		
		// At the cap the countdown is held at a full period and the shop shows a count such as 1/1
		// coins.
		if(m_gainedCoins >= COINS_REGEN_MAX)
		{
			m_timer = COIN_REGEN_TIME / 1000f;
			
			if(m_shop != null && m_updateEtaText == true)
			{
				m_shop.UpdateRegen(m_gainedCoins + "/" + COINS_REGEN_MAX + " coins");
			}
			
			return;
		}
		
		if(m_updateEtaText == true && m_shop != null)
		{
			m_shop.UpdateRegen(FormatTime(m_timer));
		}
				
		m_timer -= delta;
		if( m_timer <= 0)
		{
			m_timer = ( COIN_REGEN_TIME / 1000f) * m_booster;
			
			// Moves the stamp to now, so a later CalculateRegeneration counts from this coin.
			m_time = Convert.ToInt64(DateTime.Now.ToBinary().ToString());
	
			m_gainedCoins ++;
			
			if(m_gainedCoins == COINS_REGEN_MAX)
				_regenSignal.Dispatch( new CoinsRegenerated( m_gainedCoins ));
		}
	}
	private string FormatTime( float timer )
	{
		TimeSpan t = TimeSpan.FromSeconds( timer );
		// Only the Hours part is used, so a day or more wraps: 90061 s shows 01:01:01.
		return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes,t.Seconds);		
	}
	
	public void Listen<T> ( T message ) 
	{
		if(message is CoinsRegenerateCheckReady)
		{
			// The shop is found once by scene search and then kept.
			if(m_shop == null)
				m_shop = FindObjectOfType( typeof(ScreenShop) ) as ScreenShop;
			
			m_regenerateCheckReady = true;
			CalculateRegeneration( );
		}
		else if(message is CoinsRegeneratedCollect)
		{
			if( m_gainedCoins > 0)
			{
				m_timer = (COIN_REGEN_TIME / 1000f) * m_booster;
				_regenSignal.Dispatch( new CoinsRegeneratedSave( m_gainedCoins * COINS_PER_REGEN ));
				m_gainedCoins = 0;
				
				// The new period starts at collection time and is saved at once.
				m_time = Convert.ToInt64(DateTime.Now.ToBinary().ToString());
				
				StoreTimer();
				
				CreateNotification( m_timer);	
			}
		}
		else if(message is MenuVisible)
		{
			MenuVisible e = message as MenuVisible;
			m_updateEtaText = !(e.State == UIController.MenuState.Ingame);
		}
		else if(message is ShopBuySuccess)
		{
		}
	}
}
