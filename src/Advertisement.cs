/*
 * Wraps the SkynestAds placements for the pause-menu promo, the reward video, the in-game native
 * ad and the level-start interstitial. It also keeps their readiness flags up to date from SDK
 * callbacks. Init registers the placements and hooks the StateChanged and RewardChanged callbacks,
 * so it must run before any Show or Hide call. The callbacks turn SDK results into BubbleSignal
 * messages, such as reward start, end and completion or interstitial hidden. Listen reacts to
 * StageReset by re-showing the native ad on branded levels. It also records whether branding was
 * ready when the level began.
 */
using UnityEngine;
using System;
using RENROREX.Signals;

public class Advertisement : RENROREX.Singleton<Advertisement>, IChainListener
{
	/// <summary>
	/// Holds the texture delivered by the SDK together with the text asset, which
	/// NativeAdvertisement loads from Resources.
	/// </summary>
	public class NativeAdContent
	{
		public Texture2D texture;
		public TextAsset text;

		public NativeAdContent(Texture2D adTexture, TextAsset adText)
		{
			this.texture = adTexture;
			this.text = adText;
		}
	}

	/// <summary>
	/// Receives the in-game native placement from SkynestAds. Content stays null until the SDK
	/// calls OnRenderableReady, and IsNativeAdReady tests exactly that.
	/// </summary>
	public class NativeAdvertisement : SkynestAds.IRenderable
	{
		private Texture2D _nativeAdContentTexture;
		private TextAsset _nativeAdContentText;

		public NativeAdContent Content = null;

		public NativeAdvertisement()
		{
			// The text is loaded once, here, and reused in every Content built later.
			// Resources.Load gives null if no such asset exists.
			this._nativeAdContentText = Resources.Load<TextAsset>("brandingTest");
		}

		public bool OnRenderableReady(string placement, Texture2D texture)
		{
			_nativeAdContentTexture = texture;
			// Each ready call replaces Content with a new pair, so the newest texture wins.
			// Returning true reports the renderable as accepted.
			this.Content = new NativeAdContent(_nativeAdContentTexture, _nativeAdContentText);

			return true;
		}

		public void OnRenderableShow(string placement)
		{
		}

		public void OnRenderableHide(string placement)
		{
		}
	}

	private const string NewsName = "PauseMenuPromo";
	private const string InGameNative = "InGameNative";
	private const string Interstitial = "LevelStartInterstitial";

	private const string GoToBrandedLevel = "GoToBrandedLevel";

	private bool m_brandingReadyAtLevelStart = false;

	public bool BrandingReadyAtLevelStart { get { return m_brandingReadyAtLevelStart; } }

	public bool AdAvailable
	{
		get;
		private set;
	}
	bool rewardAvailable = false;
	public bool RewardAvailable
	{
		// Ready from the SDK alone is not enough; the device must also be reachable. A ready video
		// while offline reads as false.
		get { return rewardAvailable && Application.internetReachability != NetworkReachability.NotReachable; }
		private set { rewardAvailable = value; }
	}
	bool rewardCompleted = false;
	bool rewardTimeAvailable = false;
	float nextRewardTime = 0f;
	string RewardName = "RewardVideo";
	string RewardOfferName = "video_offerwall";

	bool _interstitialShown = false;
	public bool InterstitialShown
	{
		get { return _interstitialShown; }
	}

	bool _interstitialReady = false;
	public bool InterstitialReady
	{
		get { return _interstitialReady; }
	}

	bool _ingameBannerReady = false;
	public bool IngameBannerReady
	{
		get { return _ingameBannerReady; }
	}

	public string NextRewardAvailableCounter
	{
		get
		{
			return string.Empty;
		}
	}

	public bool IsNativeAdReady
	{
		get { return _nativeAd != null && _nativeAd.Content != null; }
	}

	public NativeAdvertisement NativeAd { get { return _nativeAd; } }

	BubbleSignal _signal;

	NativeAdvertisement _nativeAd = null;
	public Advertisement()
	{
		AdAvailable = true;
	}

	/// <summary>
	/// Must be called once before the other methods. _signal is created here, and ShowReward,
	/// HandleIngameNativeClick and the callbacks dispatch on it.
	/// </summary>
	public void Init(Transform parent, Rect pos)
	{
		_signal = new BubbleSignal(parent);

		RENROREX.Signals.SignalRoot.Instance.AddSingleton(this);

		_nativeAd = new NativeAdvertisement();

		SkynestAds.StartSession();

		// fix for reward not available on iOS 8 for not updated apps
		if(Utils.GetiOSVersion() == 8f)
		{
			RewardName = RewardName + ".ios8";
			RewardOfferName = RewardOfferName + ".ios8";
		}

		SkynestAds.AddPlacement(NewsName, (int)pos.x + 2, (int)pos.y - 1, (int)pos.width, (int)pos.height);
		SkynestAds.AddPlacement(RewardName);
		SkynestAds.AddPlacement(InGameNative, _nativeAd);
		SkynestAds.AddPlacement(Interstitial);

		SkynestAds.StateChanged += (placement, state) =>
		{
			Utils.DebugLog("Advertisement: StateChanged " + placement + " = " + state);

			if (placement == RewardName)
			{
				RewardAvailable = state == SkynestAds.AdState.Ready;

				// A failed reward video is refreshed for another try, and the offer reward is
				// re-verified. Music is unmuted to undo the RewardMute done in ShowReward.
				if (state == SkynestAds.AdState.Failed)
				{
					SkynestAds.Refresh(placement);

					SkynestPayment.VerifyReward(RewardOfferName);
					BackgroundMusic.Instance.RewardUnmute();
				}

				if (!RewardAvailable)
				{
					rewardTimeAvailable = false;
				}
			}
			else if (placement == NewsName)
			{
				AdAvailable = true;
			}
			else if (placement == InGameNative)
			{
			}
			else if (placement == Interstitial)
			{
				// Every interstitial state change overwrites both flags, so at most one of shown
				// and ready is true at a time.
				_interstitialShown = state == SkynestAds.AdState.Shown;
				this._interstitialReady = state == SkynestAds.AdState.Ready;

				if (state == SkynestAds.AdState.Failed)
				{
					BackgroundMusic.Instance.RewardUnmute();

					// On failure no hide event will follow. This signal lets listeners waiting for
					// the interstitial to close carry on.
					this._signal.Dispatch(new SkynestInterstitialHidden());
				}
			}
		};

		SkynestAds.RewardChanged += (placement, result, voucherId) =>
		{
			Utils.DebugLog("Advertisement: RewardChanged: " + placement + " = " + result);

			if (placement == RewardName)
			{
				switch (result)
				{
					case SkynestAds.RewardResult.Canceled:
		
						_signal.Dispatch(new RewardVideoCancelled());
						rewardCompleted = false;
					
						break;

					case SkynestAds.RewardResult.Completed:
		
						rewardCompleted = true;
						_signal.Dispatch(new RewardVideoEnded()); 
		
						break;
					
					case SkynestAds.RewardResult.Confirmed:
						// Confirmed grants the reward only if Completed or Clicked came after the
						// last ShowReward, which resets the flag. ShowReward, Completed, Confirmed
						// dispatches RewardVideoCompleted, while ShowReward then Confirmed alone
						// only logs.
						if (rewardCompleted)
						{
							{
								Utils.DebugLog("Advertisement: Reward confirmed, sending signal");
		
								_signal.Dispatch(new RewardVideoCompleted());
							}
						}
						else
						{
							Utils.DebugLog("Advertisement: Received confirm but not completed, not giving reward");
						}
		
						break;

					case SkynestAds.RewardResult.Clicked:
		
						rewardCompleted = true;
						_signal.Dispatch(new RewardVideoClicked());
		
						break;

                    default:
						break;
				}
			}
		};

		SkynestAds.ActionInvoked = ActionInvokedHandler;

		SkynestPayment.ProcessRewardVerificationSuccess += (productId, timeout) =>
		{
			return;
		};

		SkynestPayment.ProcessRewardVerificationError += (arg1, arg2) =>
		{
			Utils.DebugLog("Advertisement: RewardVerificationError: " + arg1 + " '" + arg2 + "'");
		};

		this.m_brandingReadyAtLevelStart = false;
	}

	private string GetNextRewardAdTime()
	{
		if (RewardAvailable || !rewardTimeAvailable || nextRewardTime < Time.realtimeSinceStartup)
		{
			rewardTimeAvailable = false;
			return "??:??";
		}

		float diff = nextRewardTime - Time.realtimeSinceStartup;
		int min = Mathf.FloorToInt(diff / 60);
		int sec = Mathf.FloorToInt(diff % 60);

		return string.Format("{0:0}:{1:00}", min, sec);
	}

	bool ActionInvokedHandler(string placement, string action)
	{
		if (placement == Advertisement.Interstitial)
		{
			// The action carries the level after the prefix: "GoToBrandedLevelCanyon" becomes
			// "Canyon". Replace strips every occurrence of the prefix, not only the leading one.
			if (action.StartsWith(Advertisement.GoToBrandedLevel))
			{
				string levelName = action.Replace(Advertisement.GoToBrandedLevel, string.Empty);

				Utils.DebugLog("Interstitial action invoked handler - loading level: " + levelName);

				this._signal.Dispatch(new StageSelected());

				if (GameObject.FindObjectOfType<FlyController>() != null)
				{
					GameObject.FindObjectOfType<FlyController>().ResetParent();
				}

				// StageSelected is dispatched and the fly controller is reparented before the
				// stage loads, so both happen ahead of the new stage.
				StageManager.Instance.LoadStage(levelName);
			}
		}

		return true;
	}

	public void Show()
	{
		SkynestAds.ShowAd(NewsName);
	}

	public void Hide()
	{
		SkynestAds.HideAd(NewsName);
	}

	public void ShowIngameNative()
	{
		SkynestAds.ShowAd(Advertisement.InGameNative);
	}

	public void HideIngameNative()
	{
		SkynestAds.HideAd(Advertisement.InGameNative);
	}

	public void HandleIngameNativeClick()
	{
		SkynestAds.HandleClick(Advertisement.InGameNative);
		this._signal.Dispatch(new SkynestBannerClicked());
	}

	public void ShowInterstitial()
	{
		SkynestAds.ShowAd(Advertisement.Interstitial);
	}

	public void ShowReward()
	{
		// Clearing rewardCompleted first means a Confirmed result only pays out for an end or
		// click seen during this showing.
		rewardCompleted = false;
		_signal.Dispatch(new StartWatchingRewardVideo());
		BackgroundMusic.Instance.RewardMute();
		SkynestAds.ShowAd(RewardName);
	}

	public void Listen<T>(T message)
	{
		if (message is StageReset)
		{
			StageInfo info = (message as StageReset).Info;

			// Hiding then showing forces the native placement to display again for the new branded
			// stage. The flag below keeps whether this happened at the start of the level.
			if (info.isBrandedLevel && this.IsNativeAdReady)
			{
				HideIngameNative();
				ShowIngameNative();
			}

			this.m_brandingReadyAtLevelStart = info.isBrandedLevel && this.IsNativeAdReady;
		}
	}
}
