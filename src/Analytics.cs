/*
 * Turns game messages into analytics events. Listen gets messages as an IChainListener and runs
 * the first branch whose type matches. Each branch builds a string dictionary that always includes
 * Session_ID and logs it through both SkynestAnalytics and FlurryBinding. SessionStarted logs only
 * to SkynestAnalytics, at Start and after a long enough pause. stageTime, set on StageReset, is
 * the base for every stageTimeSinceStart value. SendBalance keeps the balance event to at most one
 * per day by saving the last send time in HPlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RENROREX.Signals;

public class Analytics : MonoBehaviour, IChainListener
{
	/// <summary>
	/// Time.time at the last StageReset. It is scaled game time, so time spent with a zero time
	/// scale is not counted.
	/// </summary>
	float stageTime;
	/// <summary>
	/// Holds a realtime timestamp while paused, but after resuming it holds the pause length
	/// instead. Only OnApplicationPause reads it.
	/// </summary>
	float sessionStartTime;

	/// <summary>
	/// Set in Start, so Instance is null until the first Analytics object has started. A later one
	/// would replace it.
	/// </summary>
	static Analytics _instance;

	public static Analytics Instance
	{
		get
		{
			return _instance;
		}
	}

	void Start()
	{
		// DontDestroyOnLoad keeps this listener and its stageTime alive across scene loads.
		_instance = this;
		DontDestroyOnLoad(gameObject);

		sessionStartTime = Time.realtimeSinceStartup;
        SessionStarted();
	}

	void OnApplicationPause(bool paused)
	{
		// Pausing stores the moment; resuming turns it into the pause length and starts a new
		// session if that exceeds 10 seconds. Paused at 100s and resumed at 115s gives 15, so
		// SessionStarted is logged; resumed at 108s gives 8, so it isn't.
		if (paused)
		{
			sessionStartTime = Time.realtimeSinceStartup;
		}
		else
		{
            sessionStartTime = Time.realtimeSinceStartup - sessionStartTime;
			if (sessionStartTime > 10F)
			{
				SessionStarted();
			}
		}
	}

    void SessionStarted()
    {
        Dictionary<string, string> dic_session = new Dictionary<string, string>();
        // Only this event passes true to Sessions; every Listen branch passes false.
        dic_session.Add("Session_ID", Statistics.Instance().Sessions(true).ToString());
        dic_session.Add("CytavikAnalytics", "true");
        dic_session.Add("stageName", GetStageName());
        SkynestAnalytics.Log("SessionStarted", dic_session);
    }

    /// <summary>
    /// Returns true when no send time is stored, or when at least a whole day has passed since the
    /// stored one. In that case the current time is saved at once, before the caller logs.
    /// </summary>
    bool SendBalance()
    {
        bool send = false;

        if (HPlayerPrefs.HasKey("ShopB"))
        {
            // The stored value is a DateTime.ToBinary long written as text. A value that doesn't
            // parse as a number makes Convert.ToInt64 throw. Sent at 9:00 and checked at 8:59 next
            // day gives 0.999 days, so nothing is sent.
            DateTime balanceSendTime = DateTime.FromBinary(Convert.ToInt64(HPlayerPrefs.GetString("ShopB", string.Empty)));
            send = (DateTime.Now - balanceSendTime).TotalDays >= 1;
        }
        else
        {
            send = true;
        }

        if (send)
        {
            // Save is called right away so the once-per-day limit holds even if the app is closed
            // before the next automatic save.
            HPlayerPrefs.SetString("ShopB", (DateTime.Now).ToBinary().ToString());
            HPlayerPrefs.Save();
        }

        return send;
    }

	/// <summary>
	/// Gives an empty name when no current stage exists, so the events using it can still be sent
	/// outside a stage.
	/// </summary>
	string GetStageName()
	{
		if (StageManager.Instance.StageExists(StageManager.Instance.CurrentStage))
		{
			return StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).StageName;
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Branches are tested in order and only the first match runs. Each dictionary is new and its
	/// keys are distinct, which matters because Dictionary.Add throws on a repeated key.
	/// </summary>
	public void Listen<T>(T message)
	{
		if (message is StageReset)
		{
			StageReset stageResetMessage = message as StageReset;
 
			// Resets the base for stageTimeSinceStart. Crash, checkpoint, coin and finish events
			// after this measure from here.
			stageTime = Time.time;

			Dictionary<string, string> dic_stageStart = new Dictionary<string, string>();
			dic_stageStart.Add("stageName", stageResetMessage.Info.StageName);
			dic_stageStart.Add("isBranded", stageResetMessage.Info.isBrandedLevel.ToString());
 			dic_stageStart.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			SkynestAnalytics.Log("StageStarted", dic_stageStart);
			FlurryBinding.logEventWithParameters("StageStarted", dic_stageStart); 
		}
		else if (message is PlayerDataLoaded)
		{
            // sending balance only once per day

            if (SendBalance())
            {
                // Only reached when SendBalance has just recorded a send, so a second
                // PlayerDataLoaded on the same day logs nothing.
                Dictionary<string, string> dic_balance = new Dictionary<string, string>();
                dic_balance.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
                dic_balance.Add("CytavikAnalytics", "true");
                dic_balance.Add("Coins", PlayerData.Instance.CoinCount.ToString());
                dic_balance.Add("stageName", GetStageName());
                SkynestAnalytics.Log("InventoryBalance", dic_balance);
                FlurryBinding.logEventWithParameters("InventoryBalance", dic_balance);
            }
		}
		else if (message is NotificationCreated)
		{
		}
		else if (message is CheckpointReached)
		{
			CheckpointReached cpMessage = message as CheckpointReached;
            // Unlike GetStageName, this reads the current stage's info without first checking
            // StageExists.
            StageInfo currentLevelInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);

			Dictionary<string, string> dic_checkpointReached = new Dictionary<string, string>();
			dic_checkpointReached.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			// The checkpoint name comes from the safezone component on the checkpoint's object,
			// not from the object's name.
			dic_checkpointReached.Add("checkpointName", cpMessage.Checkpoint.gameObject.GetComponent<safezone>().CheckpointName);
			dic_checkpointReached.Add("checkpointPosition", cpMessage.Checkpoint.transform.position.ToString());
			dic_checkpointReached.Add("stageName", currentLevelInfo.StageName);
			dic_checkpointReached.Add("stageCrashes", Statistics.Instance().Crashes.ToString());
            // Elapsed scaled time since the last StageReset, with two decimals: a stageTime of 10
            // and a Time.time of 17.5 give "7.50".
            dic_checkpointReached.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
			dic_checkpointReached.Add("isBranded", currentLevelInfo.isBrandedLevel.ToString());
 
			SkynestAnalytics.Log("CheckpointReached", dic_checkpointReached); 
			FlurryBinding.logEventWithParameters("CheckpointReached", dic_checkpointReached); 
		}
		else if (message is StageFinished)
		{
			StageFinished stageFinishedMessage = message as StageFinished;
	
			Dictionary<string, string> dic_stageFinished = new Dictionary<string, string>();
			dic_stageFinished.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_stageFinished.Add("stageName", stageFinishedMessage.Info.StageName);
			dic_stageFinished.Add("stageCrashes", Statistics.Instance().Crashes.ToString());
            dic_stageFinished.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
            dic_stageFinished.Add("isBranded", stageFinishedMessage.Info.isBrandedLevel.ToString());
            
			SkynestAnalytics.Log("StageFinished", dic_stageFinished);
			FlurryBinding.logEventWithParameters("StageFinished", dic_stageFinished);
		}
        else if (message is LastStagePassed)
        {
            LastStagePassed lastStagePassed = message as LastStagePassed;
			// Only logs when the message reports that all content was played; other
			// LastStagePassed messages are dropped.
			if (lastStagePassed.AllPlayed)
			{
				Dictionary<string, string> dic_allContentPlayed = new Dictionary<string, string>();
				dic_allContentPlayed.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
				dic_allContentPlayed.Add("Type", "All");
				dic_allContentPlayed.Add("CytavikAnalytics", "true");
				dic_allContentPlayed.Add("stageName", GetStageName());
				SkynestAnalytics.Log("AllContentPlayed", dic_allContentPlayed); 
				FlurryBinding.logEventWithParameters("AllContentPlayed", dic_allContentPlayed); 
			}
		}
		else if (message is PlaneCrashed)
		{
			PlaneCrashed planeCrashed = message as PlaneCrashed;
            StageInfo currentLevelInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);

			Dictionary<string, string> dic_planeCrashes = new Dictionary<string, string>();
			dic_planeCrashes.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			// Crash count and position come from the message itself, while other events read
			// Crashes from Statistics.
			dic_planeCrashes.Add("crashPosition", planeCrashed.CrashPosition.ToString());
			dic_planeCrashes.Add("stageName", currentLevelInfo.StageName);
			dic_planeCrashes.Add("stageCrashes", planeCrashed.CrashCount.ToString());
            dic_planeCrashes.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
            dic_planeCrashes.Add("isBranded", currentLevelInfo.isBrandedLevel.ToString());
            
			SkynestAnalytics.Log("PlaneCrashed", dic_planeCrashes);
			// The Flurry event name here differs from the Skynest one, so dashboards on each side
			// need their own name.
			FlurryBinding.logEventWithParameters("PlaneCrashes", dic_planeCrashes);
		}
		else if (message is CoinCollected)
		{
			CoinCollected coinCollected = message as CoinCollected;
			Dictionary<string, string> dic_coinCollected = new Dictionary<string, string>();
            StageInfo currentLevelInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);
		
			dic_coinCollected.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_coinCollected.Add("coinPosition", coinCollected.Coin.gameObject.transform.position.ToString());
			// The coinIsGhost parameter is filled from the coin's IsCollected value.
			dic_coinCollected.Add("coinIsGhost", coinCollected.Coin.IsCollected.ToString());
			dic_coinCollected.Add("stageName", currentLevelInfo.StageName);
            dic_coinCollected.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
            dic_coinCollected.Add("isBranded", currentLevelInfo.isBrandedLevel.ToString());
            
			SkynestAnalytics.Log("CoinCollected", dic_coinCollected);
			FlurryBinding.logEventWithParameters("CoinCollected", dic_coinCollected);
		}
        else if (message is BrandedCoinCollected)
        {
            // Same parameters as CoinCollected under its own event name, so branded coins can be
            // counted apart.
            BrandedCoinCollected coinCollected = message as BrandedCoinCollected;
            Dictionary<string, string> dic_coinCollected = new Dictionary<string, string>();

            StageInfo currentLevelInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);

            dic_coinCollected.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
            dic_coinCollected.Add("coinPosition", coinCollected.Coin.gameObject.transform.position.ToString());
            dic_coinCollected.Add("coinIsGhost", coinCollected.Coin.IsCollected.ToString());
            dic_coinCollected.Add("stageName", currentLevelInfo.StageName);
            dic_coinCollected.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
            dic_coinCollected.Add("isBranded", currentLevelInfo.isBrandedLevel.ToString());

            SkynestAnalytics.Log("BrandedCoinCollected", dic_coinCollected);
            FlurryBinding.logEventWithParameters("BrandedCoinCollected", dic_coinCollected);
        }
		else if (message is CoinsLost)
		{
			CoinsLost coinsLost = message as CoinsLost;
			Dictionary<string, string> dic_coinsLost = new Dictionary<string, string>();
		
			dic_coinsLost.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_coinsLost.Add("coinCount", coinsLost.Count.ToString());
			// The position is Statistics' last crash position rather than a field of the message.
			dic_coinsLost.Add("crashPosition", Statistics.Instance().LastCrashPosition.ToString());
			dic_coinsLost.Add("stageName", GetStageName());
			dic_coinsLost.Add("stageCrashes", Statistics.Instance().Crashes.ToString());
			dic_coinsLost.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
		
			SkynestAnalytics.Log("CoinsLost", dic_coinsLost);
			FlurryBinding.logEventWithParameters("CoinsLost", dic_coinsLost);
		}
		else if (message is CoinsSaved)
		{
			CoinsSaved coinsSaved = message as CoinsSaved;
		
			// Saves of zero coins are not logged. The event name sent is CoinsEarned.
			if (coinsSaved.Count > 0)
			{
				Dictionary<string, string> dic_coinsEarned = new Dictionary<string, string>();
				dic_coinsEarned.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
				dic_coinsEarned.Add("coinCount", coinsSaved.Count.ToString());
				dic_coinsEarned.Add("checkpointName", coinsSaved.Checkpoint.name);
				dic_coinsEarned.Add("stageName", GetStageName());
				dic_coinsEarned.Add("stageCrashes", Statistics.Instance().Crashes.ToString());
				dic_coinsEarned.Add("stageTimeSinceStart", string.Format("{0:0.00}", (Time.time - stageTime)));
		
				SkynestAnalytics.Log("CoinsEarned", dic_coinsEarned);
				FlurryBinding.logEventWithParameters("CoinsEarned", dic_coinsEarned);
			}
		}
		else if (message is ConsumePowerUp)
		{
			ConsumePowerUp consumePowerUpMessage = message as ConsumePowerUp;
			
			Dictionary<string, string> dic_powerUpCollected = new Dictionary<string, string>();
			dic_powerUpCollected.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_powerUpCollected.Add("PowerUpItem", consumePowerUpMessage.Type.ToString());
			dic_powerUpCollected.Add("CytavikAnalytics", "true");
			dic_powerUpCollected.Add("stageName", GetStageName());
			SkynestAnalytics.Log("ConsumePowerUp", dic_powerUpCollected); 
			FlurryBinding.logEventWithParameters("ConsumePowerUp", dic_powerUpCollected); 
		}
		else if (message is LevelBought)
		{
			LevelBought lb = message as LevelBought;

			Dictionary<string, string> levelBought = new Dictionary<string, string>();
			levelBought.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
            // The stage name comes from the bought stage's id, not from the current stage.
            levelBought.Add("stageName", StageManager.Instance.GetStageInfo(lb.StageId).StageName);
			levelBought.Add("price", lb.Cost.ToString());
			levelBought.Add("CytavikAnalytics", "true");
			SkynestAnalytics.Log("StagePurchased", levelBought);
			FlurryBinding.logEventWithParameters("StagePurchased", levelBought);
		}  
		else if (message is ShopBuySuccess)
		{
			ShopBuySuccess sbs = message as ShopBuySuccess;
			
			Dictionary<string, string> dic_buySuccess = new Dictionary<string, string>();
			dic_buySuccess.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_buySuccess.Add("BuyItem", sbs.Item.ToString());
			dic_buySuccess.Add("VoucherId", sbs.VoucherId);
			dic_buySuccess.Add("ReceiptId", sbs.ReceiptId);
			dic_buySuccess.Add("stageName", GetStageName());
			dic_buySuccess.Add("CytavikAnalytics", "true");
			SkynestAnalytics.Log("ShopBuy", dic_buySuccess); 
			FlurryBinding.logEventWithParameters("ShopBuy", dic_buySuccess); 
		}
		else if (message is CheckpointBought)
		{
			CheckpointBought cb = message as CheckpointBought;

			Dictionary<string, string> checkpointBought = new Dictionary<string, string>();
			checkpointBought.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
            checkpointBought.Add("checkpointName", cb.Checkpoint.name);
			checkpointBought.Add("checkpointPosition", cb.Checkpoint.transform.position.ToString());
			checkpointBought.Add("stageName", GetStageName());
			checkpointBought.Add("stageCrashes", Statistics.Instance().Crashes.ToString());
			// Written as lower-case "true" or "false", whereas bool.ToString in other branches
			// gives "True" or "False".
			checkpointBought.Add("boughtWithVideoAdds", cb.AddWatched ? "true" : "false");
 			
			SkynestAnalytics.Log("CheckpointPurchased", checkpointBought);
			FlurryBinding.logEventWithParameters("CheckpointPurchased", checkpointBought);
		}			
		else if (message is RetriesBought)
		{
			Dictionary<string, string> dic_challengeRetries = new Dictionary<string, string>();
			dic_challengeRetries.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_challengeRetries.Add("stageName", GetStageName());
			
			SkynestAnalytics.Log("ChallengeModeRetriesBought", dic_challengeRetries);
			FlurryBinding.logEventWithParameters("ChallengeModeRetriesBought", dic_challengeRetries);
		}		
		else if (message is BuyPowerUp)
		{
			BuyPowerUp bp = message as BuyPowerUp;
			
			Dictionary<string, string> dic_powerUps = new Dictionary<string, string>();
			dic_powerUps.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_powerUps.Add("PowerUpType", bp.Type.ToString());
			dic_powerUps.Add("stageName", GetStageName());
			dic_powerUps.Add("stageCrashes", Statistics.Instance().Crashes.ToString());
			dic_powerUps.Add("price", bp.Cost.ToString());
			SkynestAnalytics.Log("PowerUpPurchased", dic_powerUps);
			FlurryBinding.logEventWithParameters("PowerUpPurchased", dic_powerUps);
		}
		else if (message is MenuVisible)
		{
			MenuVisible mv = message as MenuVisible;

			// Only the shop menu state is logged; other visible menus are ignored.
			if (mv.State == UIController.MenuState.Shop)
			{
	 
				Dictionary<string, string> shopEntered = new Dictionary<string, string>();
				shopEntered.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
				shopEntered.Add("CytavikAnalytics", "true");
				shopEntered.Add("stageName", GetStageName());
				SkynestAnalytics.Log("ShopEntered", shopEntered); 
				FlurryBinding.logEventWithParameters("ShopEntered", shopEntered); 
			}
		}	
		else if (message is SocialFriendsConnected)
		{
			Dictionary<string, string> dic_fbLinked = new Dictionary<string, string>();
			// The network is written as a fixed string, not taken from the message.
			dic_fbLinked.Add("Network", "Facebook");
            dic_fbLinked.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
            dic_fbLinked.Add("stageName", GetStageName());
			SkynestAnalytics.Log("LinkedSocialProfile", dic_fbLinked);
			FlurryBinding.logEventWithParameters("LinkedSocialProfile", dic_fbLinked);
		}		
		else if (message is OpenLink)
		{
			OpenLink opl = message as OpenLink;
			
			Dictionary<string, string> linkClicked = new Dictionary<string, string>();
			linkClicked.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			linkClicked.Add("Button", opl.Button);
			linkClicked.Add("Destination", opl.Destination);
			linkClicked.Add("URL", opl.Url);
			linkClicked.Add("CytavikAnalytics", "true");
            linkClicked.Add("stageName", GetStageName());
			SkynestAnalytics.Log("LinkClicked", linkClicked); 
			FlurryBinding.logEventWithParameters("LinkClicked", linkClicked); 
		}
		else if (message is RewardVideoClicked)
		{
			// The reward-video branches take the message types that Advertisement dispatches. They
			// only log the session and stage name.
			Dictionary<string, string> dic_rewardVideoClicked = new Dictionary<string, string>();
			dic_rewardVideoClicked.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_rewardVideoClicked.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("RewardVideoClicked", dic_rewardVideoClicked);
			FlurryBinding.logEventWithParameters("RewardVideoClicked", dic_rewardVideoClicked);
		}
		else if (message is RewardVideoCompleted)
		{
			Dictionary<string, string> dic_rewardVideoCompleted = new Dictionary<string, string>();
			dic_rewardVideoCompleted.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_rewardVideoCompleted.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("RewardVideoCompleted", dic_rewardVideoCompleted);
			FlurryBinding.logEventWithParameters("RewardVideoCompleted", dic_rewardVideoCompleted);
		}
		else if (message is RewardVideoEnded)
		{
			Dictionary<string, string> dic_rewardVideoEnded = new Dictionary<string, string>();
			dic_rewardVideoEnded.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_rewardVideoEnded.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("RewardVideoEnded", dic_rewardVideoEnded);
			FlurryBinding.logEventWithParameters("RewardVideoEnded", dic_rewardVideoEnded);
		}
		else if (message is StartWatchingRewardVideo)
		{
			Dictionary<string, string> dic_startWatchingRewardVideo = new Dictionary<string, string>();
			dic_startWatchingRewardVideo.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_startWatchingRewardVideo.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("StartWatchingRewardVideo", dic_startWatchingRewardVideo);
			FlurryBinding.logEventWithParameters("StartWatchingRewardVideo", dic_startWatchingRewardVideo);
		}
		else if (message is RewardVideoCancelled)
		{
			Dictionary<string, string> dic_rewardVideoCancelled = new Dictionary<string, string>();
			dic_rewardVideoCancelled.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_rewardVideoCancelled.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("RewardVideoCancelled", dic_rewardVideoCancelled);
			FlurryBinding.logEventWithParameters("RewardVideoCancelled", dic_rewardVideoCancelled);
		}		
		else if (message is AppratingAccepted)
		{
			// The three rating branches match the messages Apprater dispatches from its rating
			// callbacks.
			Dictionary<string, string> dic_appratingAccepted = new Dictionary<string, string>();
			dic_appratingAccepted.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_appratingAccepted.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("AppratingAccepted", dic_appratingAccepted);
			FlurryBinding.logEventWithParameters("AppratingAccepted", dic_appratingAccepted);
		}
		else if (message is AppratingDeclined)
		{
			Dictionary<string, string> dic_appratingDeclined = new Dictionary<string, string>();
			dic_appratingDeclined.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_appratingDeclined.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("AppratingDeclined", dic_appratingDeclined);
			FlurryBinding.logEventWithParameters("AppratingDeclined", dic_appratingDeclined);
		}
		else if (message is AppratingRemindLater)
		{
			Dictionary<string, string> dic_appratingRemindLater = new Dictionary<string, string>();
			dic_appratingRemindLater.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_appratingRemindLater.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("AppratingRemindLater", dic_appratingRemindLater);
			FlurryBinding.logEventWithParameters("AppratingRemindLater", dic_appratingRemindLater);
		}
		else if (message is InviteToFacebook)
		{
			Dictionary<string, string> dic_inviteToFacebook = new Dictionary<string, string>();
			dic_inviteToFacebook.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_inviteToFacebook.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("InviteToFacebook", dic_inviteToFacebook);
			FlurryBinding.logEventWithParameters("InviteToFacebook", dic_inviteToFacebook);
		}
		else if (message is BrandedBonusCollected)
		{
			Dictionary<string, string> dic_bonusCollected = new Dictionary<string, string>();
			dic_bonusCollected.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_bonusCollected.Add("stageName", GetStageName());
			 
			SkynestAnalytics.Log("BrandedLevelBonusCollected", dic_bonusCollected);
			FlurryBinding.logEventWithParameters("BrandedLevelBonusCollected", dic_bonusCollected);
		}
		else if (message is SkynestBannerClicked)
		{
			// Matches the message Advertisement dispatches in HandleIngameNativeClick, logged as
			// BrandedBannerClicked.
			Dictionary<string, string> dic_bannerClicked = new Dictionary<string, string>();
			dic_bannerClicked.Add("Session_ID", Statistics.Instance().Sessions(false).ToString());
			dic_bannerClicked.Add("stageName", GetStageName());

			SkynestAnalytics.Log("BrandedBannerClicked", dic_bannerClicked);
			FlurryBinding.logEventWithParameters("BrandedBannerClicked", dic_bannerClicked);
		}
	}
}
