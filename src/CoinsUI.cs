/*
 * Drives the coin and bolt counters on screen. The coin panel moves between a visible and a hidden
 * spot, and both panels shift left as their counts gain digits. ShowCoins picks what to show by
 * state, and Listen calls it when some menus open. After a Collect state, Update raises the shown
 * total one step every 0.4 s until it matches CoinCount, lowering the upcoming-coins frame in
 * step: with 50 coins and 3 upcoming it shows 48, 49, then 50.
 */
using RENROREX.Signals;
using RENROREX;
using Holoville.HOTween;
using UnityEngine;

public class CoinsUI : MonoBehaviour, IChainListener 
{

	public enum CoinsState
	{
		Normal,
		Collect,
		Lose,
		Shop,
		Crash,
	}

	private const float COINS_UI_VISIBLE_TIME = 2f;
	private const float COINS_CHANGED_VALUE_RISING_TIME = 1f;
	private const float COIN_SAVE_FRAME_TIME = 0.4f;

	public NumberText textTotalCoins;
	public GameObject upcomingCoins;
	public GameObject textChangedCoins;
	public GameObject coinsBG;
	public GameObject boltBG;
	public NumberText textTotalBolts;
	
	private Vector3 originalPosition;
	private Vector3 movedPosition;
	private Vector3 hidePosition;
	private Vector3 changedTextOriginalPosition;
	
	private Vector3 originalPositionBolts;
	private Vector3 hidePositionBolts;
	
	private float m_coinCollectTimer = 0f;
	private int m_coinsCollected = 0;
	
	private tk2dSpriteAnimator upcomingCoinsAnim;
	
	/// <summary>
	/// Coin count that shifts the panel 0.7 left; it grows tenfold each time, so shifts come at
	/// 100, 1000 and so on, one per call.
	/// </summary>
	private int moveMod = 100;
	private int moveModBolts = 100;
	
	private void Awake()
	{
		originalPositionBolts = boltBG.transform.localPosition;
		hidePositionBolts = originalPositionBolts;
		
		originalPosition = transform.localPosition;
		hidePosition = originalPosition;
		// Hidden spot is 5 units below the visible one, and the panel starts there.
		hidePosition.y -= 5f;
		
		transform.localPosition = hidePosition;
	}
	
	private void Start()
	{
		upcomingCoinsAnim = upcomingCoins.GetComponent<tk2dSpriteAnimator>();
		upcomingCoinsAnim.SetFrame(0);
		
		UpdateText();
		
		changedTextOriginalPosition = textChangedCoins.transform.localPosition;
		
		ShowBolts(false);
	}
	
	private void Update()
	{
		if (m_coinCollectTimer > 0)
		{
			m_coinCollectTimer -= Time.deltaTime;	
			if (m_coinCollectTimer <= 0)
			{	
				m_coinsCollected--;
				UpdateText(m_coinsCollected);
				
				// Frame index is kept inside the clip's frame count.
				if(m_coinsCollected > -1 && m_coinsCollected < upcomingCoinsAnim.CurrentClip.frames.Length)
				{
					upcomingCoinsAnim.SetFrame(m_coinsCollected);
				}
				
				// Re-arms the step timer until the count reaches 0.
				if (m_coinsCollected > 0)
				{
					m_coinCollectTimer = COIN_SAVE_FRAME_TIME;
				}
			}
		}
	}
	
	public void ShowBolts(bool enable)
	{
		boltBG.SetActive(enable);
		
		if(PlayerData.Instance.PowerUpCount >= moveModBolts)
		{
			originalPositionBolts.x -= 0.7f;
			hidePositionBolts.x -= 0.7f;
			
			moveModBolts *= 10;
		}
		
		boltBG.transform.localPosition = originalPositionBolts;
		
		textTotalBolts.SetValue(PlayerData.Instance.PowerUpCount);
	}
	
	public void ShowCoins(bool fade, CoinsState state, int amount = -1)
	{		
		if(PlayerData.Instance == null)
		{
			return;
		}
	
		if(PlayerData.Instance.CoinCount >= moveMod)
		{
			originalPosition.x -= 0.7f;
			hidePosition.x -= 0.7f;
			
			moveMod *= 10;
		}
		
		transform.localPosition = originalPosition;
		
		switch(state)
		{
		case CoinsState.Shop:
			if(m_coinsCollected == 0)
			{
				UpdateText();
			}
			// Shop returns before any fade and only refreshes the total when no count-up is
			// running.
			return;
		case CoinsState.Collect:
			if (Settings.Instance().SfxEnabled)
			{
				audio.Play();
			}
			// Starts the count-up steps in Update.
			m_coinCollectTimer = COIN_SAVE_FRAME_TIME;
			ShowRisingCounter("+" + m_coinsCollected);
			break;
		default:
			if (amount != 0)
			{
				// Normal shows a plus-signed amount only when one was passed; Lose shows it
				// unsigned; an amount of 0 shows nothing.
				if (state == CoinsState.Normal && amount != -1 || state == CoinsState.Lose)
				{
					ShowRisingCounter((state == CoinsState.Normal ? "+" : string.Empty) + amount);
				}
			}
			// Syncs the step counter with the player's upcoming coins.
			m_coinsCollected = PlayerData.Instance.UpcomingCoinCount;
			if (upcomingCoins.GetComponent<tk2dSpriteAnimator>().CurrentClip != null && m_coinsCollected > -1 && m_coinsCollected < upcomingCoinsAnim.CurrentClip.frames.Length)
			{
				upcomingCoins.GetComponent<tk2dSpriteAnimator>().SetFrame(PlayerData.Instance.UpcomingCoinCount);
			}
			UpdateText();
			break;
		}
		
		if (fade)
		{
			FadeCoinsFromScreen();
		}
	}
	
	
	private void ShowRisingCounter(string text)
	{
		textChangedCoins.GetComponent<TextMesh>().text = text;
		textChangedCoins.renderer.enabled = true;
		
		Vector3 p = textChangedCoins.transform.localPosition;
		
		p.y += 1.5f;
		
		// Ignores Time.timeScale, so the text rises even while the game is paused; when done,
		// HideChangedText puts it back and hides it.
		HOTween.To(textChangedCoins.transform, COINS_CHANGED_VALUE_RISING_TIME, new TweenParms().Prop("localPosition", p).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.Linear).OnComplete(HideChangedText));
	}
	
	public void HideChangedText()
	{
		textChangedCoins.transform.localPosition = changedTextOriginalPosition;
		textChangedCoins.renderer.enabled = false;
	}
	
	
	//Remove coins
	public void FadeCoinsFromScreen()
	{
		// Waits COINS_UI_VISIBLE_TIME, then slides to the hidden spot over 0.5 s.
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", hidePosition).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseInCubic).Delay(COINS_UI_VISIBLE_TIME));
	}
	
	private void UpdateText(int upcomingCounter = 0)
	{
		// A zero total shows 0 instead of subtracting upcoming coins below it.
		textTotalCoins.SetValue(PlayerData.Instance.CoinCount == 0 ? 0 : PlayerData.Instance.CoinCount - upcomingCounter);
	}
	
	public void Listen<T> ( T message )
	{
		if(message is MenuVisible)
		{
			MenuVisible e = message as MenuVisible;
			
			// These menus show both counters; any other state hides the coin panel and the bolts.
			if(e.State == UIController.MenuState.Crash ||
				e.State == UIController.MenuState.Mainmenu ||
				e.State == UIController.MenuState.WorldMap  ||
				e.State == UIController.MenuState.Shop ||
				e.State == UIController.MenuState.Stats ||
				e.State == UIController.MenuState.PowerUps ||
				e.State == UIController.MenuState.Pause)
			{
				ShowCoins(false, CoinsState.Normal);
				ShowBolts(true);
			}
			else
			{
				transform.localPosition = hidePosition;
				ShowBolts(false);
			}
		}
		else if(message is ConsumePowerUp)
		{
			ShowBolts(true);			
		}
	}
}
