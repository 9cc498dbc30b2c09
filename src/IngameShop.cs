/*
 * Runs the in-game checkpoint purchase panel: it listens for checkpoint and menu signals, moves
 * itself into or out of view, and handles its buttons. A checkpoint offered through
 * OpenBuyMenuForCheckpoint is held in _checkpoint until it is bought with coins, granted through
 * the branded button or a reward video, or declined. Each outcome calls BuyCheckpoint, and each
 * purchase bubbles a CheckpointBought signal. A daily ad allowance is kept in HPlayerPrefs and
 * mirrored in ios8RewardCounter; together with the ad service, it decides whether the watch-ad
 * button is enabled.
 */
using System;
using RENROREX;
using UnityEngine;

public class IngameShop : MonoBehaviour, RENROREX.Signals.IChainListener
{
		public GameObject _yesButton;
		public TextMesh _text;
		public TextMeshParameters _textParameters;
		public GameObject coinPrefab;
		
		public TextMesh nextAdTimeText;
		public GameObject adCoinAmountText;
		
		public tk2dSpriteAnimator _addButton;
		
		public TextMesh nextAdTimerText;
		public GameObject nextAdTimerBg;
            	
		private const string brandedShopButton = "IngameShopBrandedBtn";
		
		RENROREX.Signals.BubbleSignal _shopSignal;
		
		/// <summary>
		/// The checkpoint whose offer is open; null when none is pending.
		/// </summary>
		safezone _checkpoint;
		CoinsUI m_coinsUI;
		
		private Vector3 originalPosition;
		private Vector3 hidePosition;
		
		public GameObject _shopBranding;
		
		/// <summary>
		/// Ads left today. GetAdCount reads it in Awake and WatchAdd lowers it.
		/// </summary>
		private int ios8RewardCounter;
		private bool isIOS8;
		
		private const string ios8Rewards = "ios8rewards";
		
		// Use this for initialization
		public void Awake ()
		{
			_textParameters = new TextMeshParameters(_text);
			
			_shopSignal = new RENROREX.Signals.BubbleSignal(transform);
			
			originalPosition = transform.localPosition;
			// Hidden means 100 local units above the shown position. isVisible tests the position,
			// so the two positions must stay different.
			hidePosition = originalPosition;
			hidePosition.y += 100;
			
			m_coinsUI = FindObjectOfType(typeof(CoinsUI)) as CoinsUI;
			
			// The panel starts hidden until a checkpoint offer arrives.
			ShowObjects(false);
			
			isIOS8 = true;
			if (isIOS8)
			{
				// Get ad amount 
				ios8RewardCounter = GetAdCount();
			}
		}
		private void ShowObjects(bool show)
		{
			transform.localPosition = show ? originalPosition : hidePosition;
			
			Localizer.ResolveDynamicToTextMesh(_text,_textParameters,"STR_SRC49");
			
			_addButton.SetFrame(adDisabled() ? 2 : 0);
			
			// Branding changes only while Ingame; in other states its active flag is left as it
			// was.
			if(UIController.Instance != null && UIController.Instance.CurrentState == UIController.MenuState.Ingame)
			{
				bool isBrandedLevel = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).isBrandedLevel;
				Utils.DebugLog("showing ingame shop - isBranded: " + isBrandedLevel);
				_shopBranding.SetActive( show && isBrandedLevel);
			}
		}
	
		
		// Update is called once per frame
		void Update ()
		{			
			if (adDisabled())
			{
				nextAdTimerBg.SetActive(false);
				_addButton.SetFrame(3); // We're asuming this frame is the disabled state
			}
			else
			{
				_addButton.SetFrame(0);
				nextAdTimerBg.SetActive(false);
			}
		}
		
		bool adDisabled()
		{
			if (isIOS8)
			{
				// The button is disabled only when no ads are left and no reward is ready. For
				// example, a counter of 0 with a reward ready stays enabled.
				return ios8RewardCounter <= 0 && !Advertisement.Instance.RewardAvailable;
			}
			else
			{
				return !Advertisement.Instance.RewardAvailable || Application.internetReachability == NetworkReachability.NotReachable;
			}
		}
		
		public bool isVisible()
		{
			return transform.localPosition == originalPosition;
		}
	
		public void OnItemClicked (tk2dUIItem menuItem)
		{
			if (menuItem.name == brandedShopButton)
			{
				ShowObjects(false);
					
				_checkpoint.BuyCheckpoint(true);
				
				_shopSignal.Dispatch<CheckpointBought>(new CheckpointBought(_checkpoint, true));
				
				if (Settings.Instance().SfxEnabled && _yesButton != null && _yesButton.GetComponent<tk2dUISoundItem>().clickButtonSound != null)
				{
					audio.PlayOneShot(_yesButton.GetComponent<tk2dUISoundItem>().clickButtonSound);
				}
			}
			else if (menuItem.name == _yesButton.name )
			{
				// With too few coins, the shop popup is pushed and the offer stays pending, so the
				// MenuVisible handler shows the panel again on return to Ingame.
				if (PlayerData.Instance.CoinCount >= _checkpoint.Price)
				{
				    if (coinPrefab != null)
				    {
				        Instantiate(coinPrefab, menuItem.transform.position, Quaternion.identity);
				    }
					_checkpoint.BuyCheckpoint(true);
					
					_shopSignal.Dispatch<CheckpointBought>(new CheckpointBought(_checkpoint, false));
					
					if (m_coinsUI != null)
                 	{
						m_coinsUI.ShowCoins(true, CoinsUI.CoinsState.Lose, -_checkpoint.Price);
					}				
				}
				else
				{
					UIController.Instance.PushState(UIController.MenuState.PopupShopIngame);
					return;
				}
				
			}
			else if (menuItem.name == "buttonWatchAd")
			{
				if (adDisabled())
				{
					UIController.Instance.ShowPopUp("STR_SRC5");
					return;
				}
				
				if (Settings.Instance().SfxEnabled && menuItem.audio != null)
				{
					menuItem.audio.Play();
				}
				
				// Spends one of today's ads before the video or fallback state starts.
				WatchAdd();
				
				if (!Advertisement.Instance.RewardAvailable)
				{
					UIController.Instance.PushState(UIController.MenuState.IOS8Reward);
				}
				else
				{
					Advertisement.Instance.ShowReward();
				}
				// Returns without clearing _checkpoint; the checkpoint is granted later when
				// RewardVideoEnded or RewardVideoClicked reaches Listen.
				return;
			}
			else
			{
				// Any other button declines the checkpoint and restores the normal coin display.
				_checkpoint.BuyCheckpoint(false);
				
				if (m_coinsUI != null)
                {
					m_coinsUI.ShowCoins(true, CoinsUI.CoinsState.Normal, -1);
				}				
			}
			
			_checkpoint = null;
			
			ShowObjects(false);
		}
		
		public void OnItemDown(tk2dUIItem menuItem)
		{
			// A disabled ad button keeps its current frame instead of showing pressed frame 1.
			if (menuItem.name == "buttonWatchAd" && adDisabled())
			{
				return;
			}
			
			tk2dSpriteAnimator animator = menuItem.GetComponentInChildren<tk2dSpriteAnimator>();
			if (animator != null)
			{
				animator.SetFrame(1);
			}
		}

		public void OnItemUp(tk2dUIItem menuItem)
		{
			if (menuItem.name == "buttonWatchAd" && adDisabled())
			{
				return;
			}
			
			tk2dSpriteAnimator animator = menuItem.GetComponentInChildren<tk2dSpriteAnimator>();
			if (animator != null)
			{
				animator.SetFrame(0);
			}
		}

		public void OnItemRelease(tk2dUIItem menuItem)
		{
		}
		
		public void Listen<T>(T message) 
		{
			if (message is OpenBuyMenuForCheckpoint)
			{
				var checkpointMessage = message as OpenBuyMenuForCheckpoint;
				// Only a payable, unbought checkpoint with its buy menu open is offered.
				if (checkpointMessage.Checkpoint.isPayable && !checkpointMessage.Checkpoint.isBought && checkpointMessage.Checkpoint.isBuyMenuOpened)
				{			
					_checkpoint = checkpointMessage.Checkpoint;
					
					if (m_coinsUI != null)
                    {
						m_coinsUI.ShowCoins(false, CoinsUI.CoinsState.Shop, -1);
					}
					
					if (Settings.Instance().SfxEnabled)
					{
						audio.Play();
					}
					ShowObjects(true);
				}
			}
			else if (message is PlaneCrashed || message is StageReset || message is RestartFromCheckpoint)
			{
				// A crash, reset or restart declines an offer that is still open and hides the
				// panel.
				if (_checkpoint != null && _checkpoint.isBuyMenuOpened)
				{
					_checkpoint.BuyCheckpoint(false);
					
					_checkpoint = null;

					ShowObjects(false);
				}
			} 
			else if(message is MenuVisible)
			{				
				var menuState = message as MenuVisible;
				if (menuState.State == UIController.MenuState.Ingame && _checkpoint != null)
				{
					ShowObjects(true);
					
					if (m_coinsUI != null)
					{
						m_coinsUI.ShowCoins(false, CoinsUI.CoinsState.Shop, -1);
					}
				} 
				else if (menuState.State != UIController.MenuState.Ingame)
				{
					ShowObjects(false);
				}
			} 
			else if(message is RewardVideoEnded || message is RewardVideoClicked)
			{
				if(_checkpoint != null)
				{
					_checkpoint.BuyCheckpoint(true);

					_shopSignal.Dispatch<CheckpointBought>(new CheckpointBought(_checkpoint, true));
					
					_checkpoint = null;
					ShowObjects(false);
						
					if (Settings.Instance().SfxEnabled && _addButton.transform.parent.audio != null)
					{
						_addButton.transform.parent.audio.Play();
					}
				}
			}
		}
		
		private int GetAdCount()
		{
			int rewardCoount = 5;
			string prefName = ios8Rewards;
			if (HPlayerPrefs.HasKey(prefName))
			{
				// Example: with saved day 40 and today day 40 of the same year, the saved count is
				// returned. If today is day 41, the count resets to 5 and 41 is stored.
				int rewardDay = HPlayerPrefs.GetInt(prefName, 0);
				// The day of the year and its year are compared; a save without the year counts
				// as this year's.
				if (rewardDay == DateTime.Now.DayOfYear && HPlayerPrefs.GetInt(prefName + "_year", DateTime.Now.Year) == DateTime.Now.Year)
				{
					// Same day
					rewardCoount =  HPlayerPrefs.GetInt(prefName + "_count", 5);
				}
				else
				{
					// A new day has arrived, reset ad counter
					HPlayerPrefs.SetInt(prefName + "_count", 5);
					HPlayerPrefs.SetInt(prefName, DateTime.Now.DayOfYear);
					HPlayerPrefs.SetInt(prefName + "_year", DateTime.Now.Year);
				}
			}
			else
			{
				// First time, set date
				HPlayerPrefs.SetInt(prefName, DateTime.Now.DayOfYear);
				// No _count key is written here, so later reads fall back to the default of 5.
				HPlayerPrefs.SetInt(prefName + "_year", DateTime.Now.Year);
			}
			HPlayerPrefs.Save();
			return rewardCoount;
		}

		private void WatchAdd()
		{
			string prefName = ios8Rewards + "_count";
			// The stored count defaults to 5 when missing. Values at or below 0, here or in the
			// counter, mean none are left for adDisabled.
			HPlayerPrefs.SetInt(prefName, HPlayerPrefs.GetInt(prefName, 5) - 1);
			ios8RewardCounter--;
			HPlayerPrefs.Save();
		}
}
