/*
 * Drives the whole game through the Fresh, Scenes and Player helpers to check the coin panel,
 * timed free coins, the coin timer kept across quits and pauses, and the shop screens with paid
 * and unpaid purchases. Each test starts from Fresh.Game and asserts on scene objects,
 * UIController state, PlayerData and values saved under HPlayerPrefs keys. Static settings outlive
 * a test. RegenTime therefore restores the regeneration time in a finally block, and NewStore
 * clears the shop's connecting flag before a test opens the store.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTest
{
	[Fact]
	public void ACoinBringsOutThePanelABoltCountsAtOnceAndACrashShowsBoth()
	{
		Fresh.Game();
		CoinsUI panel = GameObject.Find("CoinsUI").GetComponent<CoinsUI>();
		// A fresh game keeps the panel at y -5; the drops below bring it to 0, and a new start
		// puts it back.
		Assert.Equal(-5f, panel.transform.localPosition.y);
		Scenes.Touch(true);
		Player.Run(1f);
		Scenes.Touch(false);

		// The first coin, the bolt, then into the ground.
		Fresh.Drop(20f, 2.6f, 0.1f);
		Assert.Equal(0f, panel.transform.localPosition.y);
		Fresh.Drop(40f, 3.9f, 0.1f);
		Assert.Equal(1, PlayerData.Instance.PowerUpCount);
		// The bolt count is saved the moment it is picked up, before any crash.
		Assert.Equal(1, HPlayerPrefs.GetInt("PlayerDataPowerUpCoun", 0));
		Fresh.Drop(25f, 0.5f, 0.5f);
		Assert.Equal(UIController.MenuState.Crash, UIController.Instance.CurrentState);
		Assert.Equal(0f, panel.transform.localPosition.y);
		Assert.True(panel.boltBG.activeSelf);

		Scenes.Start();
		Assert.Equal(1, PlayerData.Instance.PowerUpCount);
		panel = GameObject.Find("CoinsUI").GetComponent<CoinsUI>();
		Assert.Equal(-5f, panel.transform.localPosition.y);
		Assert.False(panel.boltBG.activeSelf);
	}

	[Fact]
	public void AFreeCoinIsReadyWhenTheConfiguredTimeHasPassedInPlay()
	{
		Fresh.Game();
		// 6000 ms, six seconds, is short enough for the badge to come on during the five seconds
		// of play below.
		RegenTime(6000);
		try
		{
			Scenes.Start();
			Renderer badge = GameObject.Find("ScreenStore").GetComponentInChildren<Notify>().renderer;
			Assert.False(badge.enabled);
			Player.Run(5f);
			Assert.True(badge.enabled);
		}
		finally
		{
			// GameConfig is a singleton, so the short time would carry into later tests; 28800000
			// ms, eight hours, is written back whether or not the asserts pass.
			RegenTime(28800000);
		}
	}

	[Fact]
	public void AClosedGameCountsItsCoinsFromTheSavedTimeUpToTheMaximum()
	{
		Fresh.Game();
		Player.Quit();
		// The timer is a DateTime stored as ToBinary text; a missing key parses "0" into the
		// earliest DateTime, which fails the one-minute check.
		DateTime saved = DateTime.FromBinary(long.Parse(HPlayerPrefs.GetString("CoinTimer", "0")));
		Assert.True((DateTime.Now - saved).TotalMinutes < 1);
		// Moving the saved time twenty hours back stands for a long-closed game; with the saved
		// count at zero, the assertions below expect exactly one coin from it.
		HPlayerPrefs.SetString("CoinTimer", saved.AddHours(-20).ToBinary().ToString());
		HPlayerPrefs.SetInt("PlayerDataCoinCount", 0);
		HPlayerPrefs.Save();
		Scenes.Start();
		// Short of coins on the paid pad, a yes opens the shop pop-up.
		Fresh.Drop(60f, 1.3f, 0.1f);
		Player.Run(1f);
		Assert.True(Scenes.Click("buttonYes"));
		Assert.True(Scenes.Click("buttonCollectGainedCoins"));
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.True(Scenes.Click("buttonCollectGainedCoins"));
		Assert.Equal(1, HPlayerPrefs.GetInt("PlayerDataCoinCount", 0));
		// Collecting restarts the timer from now rather than keeping the old saved time.
		saved = DateTime.FromBinary(long.Parse(HPlayerPrefs.GetString("CoinTimer", "0")));
		Assert.True((DateTime.Now - saved).TotalMinutes < 1);
	}

	[Fact]
	public void AGameSentToTheBackgroundWhileLoadingKeepsTheSavedCoinTime()
	{
		Fresh.Game();
		Player.Quit();
		string saved = HPlayerPrefs.GetString("CoinTimer", "none");
		Player.Reset();
		Scenes.Register();
		Player.LoadScene(Scenes.Intro);
		// Up to 600 frames are played until a CoinRegenerator exists, so the pause lands while the
		// game is still coming up, and the loop ends even if none appears.
		for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<CoinRegenerator>() == null; i++)
		{
			Player.Frame();
		}

		Player.ApplicationPause(true);
		Assert.Equal(saved, HPlayerPrefs.GetString("CoinTimer", "none"));
	}

	[Fact]
	public void TheShopShowsAPriceAndAButtonForEachProductAndAnUnpaidPurchaseAddsNothing()
	{
		NewStore();
		Fresh.Game();
		Scenes.Click("buttonPausing");
		Assert.True(Scenes.Click("buttonStore"));
		Assert.Equal(UIController.MenuState.Shop, UIController.Instance.CurrentState);
		string shown = Scenes.Show();
		for (int i = 1; i <= 6; i++)
		{
			Assert.Contains("_buyItem" + i + "Text: ", shown);
			Assert.Contains("buttonBuy" + i, shown);
		}
		// Purchases fail unless PurchasesSucceed is set, so after 0.2 s the waiting indicator must
		// be gone and the new game's single coin unchanged.
		Assert.True(Scenes.Click("buttonBuy1"));
		Player.Run(0.2f);
		Assert.False(((ScreenShop)Scenes.CurrentScreen())._buyWaiting.activeSelf);
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.True(Scenes.Click("buttonClose"));
		Assert.Equal(UIController.MenuState.Mainmenu, UIController.Instance.CurrentState);
	}

	[Fact]
	public void APaidBundleAddsTwentyCoinsAndTwentyBoltsOnceAndSavesThem()
	{
		NewStore();
		Fresh.Game();
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonStore");
		SkynestPayment.PurchasesSucceed = true;
		try
		{
			Assert.True(Scenes.Click("buttonBuy5"));
			Player.Run(0.2f);
			Scenes.Click("buttonMenuClose");
			Scenes.Click("buttonStore");
			Player.Run(0.2f);
		}
		finally
		{
			SkynestPayment.PurchasesSucceed = false;
		}
		// A new game's 1 coin plus the bundle's 20 gives 21, and bolts go from 0 to 20.
		Assert.Equal(21, PlayerData.Instance.CoinCount);
		Assert.Equal(20, PlayerData.Instance.PowerUpCount);
		Assert.Equal(21, HPlayerPrefs.GetInt("PlayerDataCoinCount", 0));
		Assert.Equal(20, HPlayerPrefs.GetInt("PlayerDataPowerUpCoun", 0));
		Assert.Empty(SkynestPayment.GetVouchers());
	}

	[Fact]
	public void TheInGameShopOpensWhenCoinsRunShortClosesOnTheOutcomeAndOfflineShowsTheNetworkPopUp()
	{
		Fresh.Game();
		HPlayerPrefs.SetInt("PlayerDataCoinCount", 0);
		HPlayerPrefs.Save();
		NewStore();
		Scenes.Start();
		Scenes.Touch(true);
		Player.Run(0.2f);
		Scenes.Touch(false);
		// Down on the paid pad: its offer opens.
		Fresh.Drop(60f, 1.3f, 1.1f);
		Assert.True(Scenes.Click("buttonYes"));
		Assert.Equal(UIController.MenuState.PopupShopIngame, UIController.Instance.CurrentState);
		Assert.False(GameObject.Find("Checkpoint2").GetComponent<safezone>().isBought);
		Assert.Equal(0, HPlayerPrefs.GetInt("SaveCheckpoint", 0));
		Assert.Contains("_buyItem6Text: ", Scenes.Show());
		Assert.True(Scenes.Click("buttonBuy2"));
		Player.Run(0.2f);
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		Assert.Equal(0, PlayerData.Instance.CoinCount);

		// With no network, the offer opened again after 2.1 s hides item 6's price and shows only
		// a disabled buy button, which leads to the network pop-up.
		Player.Reachability = NetworkReachability.NotReachable;
		Player.Run(2.1f);
		Assert.True(Scenes.Click("buttonYes"));
		Assert.DoesNotContain("_buyItem6Text", Scenes.Show());
		Assert.True(Scenes.Click("buttonBuyDisabled"));
		Assert.Equal(UIController.MenuState.PopUp, UIController.Instance.CurrentState);
		Assert.Contains("No network connection", Scenes.Show().Replace("\n", " "));
	}

	/// <summary>
	/// The regeneration time as a downloaded config sets it.
	/// </summary>
	static void RegenTime(int milliseconds)
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-assets-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		// The temporary folder holds the two files the config download reads; GAME_ASSETS_DIR
		// points there for 0.1 s of play before the old value returns.
		File.WriteAllText(Path.Combine(folder, "gameconfig.json"), "{\"config\":{\"coinRegenTime\":" + milliseconds + "}}");
		File.WriteAllText(Path.Combine(folder, "products.json"), "{}");
		string assets = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
		Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", folder);
		RENROREX.Singleton<GameConfig>.Instance.TryDownloadConfig();
		Player.Run(0.1f);
		Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", assets);
	}

	/// <summary>
	/// The shop's store connection is kept in a static, as for the life of the app: each test is a
	/// new start of the app.
	/// </summary>
	static void NewStore()
	{
		// Reflection sets the private static isConnecting back to false, as a fresh app start
		// would have it.
		typeof(ScreenShop).GetField("isConnecting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}
}
