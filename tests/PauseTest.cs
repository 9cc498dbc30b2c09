/*
 * Plays whole runs through the pause menu, the back key and the power-up shop to check time scale,
 * music, the displayed run, retries, restarts and how each power-up acts and ends. StartWithBolts
 * saves the unlock key and bolt count, then starts again so the game reads them. Upgrade buys
 * through the pause menu and must come back to play. Dive and BuyCheckpoint place the plane for a
 * crash or for a paid checkpoint.
 */
using UnityEngine;
using Xunit;
using State = UIController.MenuState;

public class PauseTest
{
	static UIController UI { get { return UIController.Instance; } }

	static GameObject Plane { get { return GameObject.Find("Cplane"); } }

	static AudioSource Music { get { return BackgroundMusic.Instance.bgMusicSource; } }

	static PowerUp Boost(PowerUpType type)
	{
		return PowerUpManager.Instance.GetPowerUp(type);
	}

	/// <summary>
	/// Waits out the back key's lock after a screen change, then presses the key.
	/// </summary>
	static void Back()
	{
		Player.Run(0.3f);
		Player.PressKey(KeyCode.Escape);
		Player.Frame();
	}

	/// <summary>
	/// Sends the plane into the ground between the first checkpoint and the coins.
	/// </summary>
	static void Dive()
	{
		// Drop with 0 seconds only places the plane at rest; the downward speed set next makes the
		// crash happen during the caller's next run.
		Fresh.Drop(10f, 3f, 0f);
		Plane.rigidbody2D.velocity = new Vector2(5f, -10f);
	}

	/// <summary>
	/// Lands the plane on the paid checkpoint at x 60 and buys it with the starting coin.
	/// </summary>
	static void BuyCheckpoint()
	{
		Fresh.Drop(60f, 1.5f, 1.5f);
		Assert.True(Scenes.Click("buttonYes"));
	}

	/// <summary>
	/// A second run of a new player who has seen the power-ups (key 2, or 1 when just unlocked)
	/// and holds some bolts, up to the plane resting on the first checkpoint.
	/// </summary>
	static void StartWithBolts(int powerUpsKey, int bolts)
	{
		Fresh.Game();
		HPlayerPrefs.SetInt("PowerUpsEnabled", powerUpsKey);
		HPlayerPrefs.SetInt("PlayerDataPowerUpCoun", bolts);
		// The values are saved before Scenes.Start so the restarted game loads them; 1.5 seconds
		// then bring the plane to rest on the first checkpoint.
		HPlayerPrefs.Save();
		Scenes.Start();
		Player.Run(1.5f);
	}

	/// <summary>
	/// Pauses, opens the power-ups, touches the given buttons and resumes.
	/// </summary>
	static void Upgrade(params string[] buttons)
	{
		Scenes.Click("buttonPausing");
		Assert.True(Scenes.Click("buttonPowerUps"));
		foreach (string button in buttons)
		{
			// Each click is asserted, so a button missing from the screen fails the test at once.
			Assert.True(Scenes.Click(button));
		}
		Assert.True(Scenes.Click("buttonPause"));
		Assert.Equal(State.Ingame, UI.CurrentState);
	}

	[Fact]
	public void PauseShowsTheRunAndResumesRetriesOrRestarts()
	{
		Fresh.Game();
		// Holding the touch for 1.5 seconds flies the plane forward, so distance and level
		// progress are above zero on the pause screen.
		Scenes.Touch(true);
		Player.Run(1.5f);
		Scenes.Touch(false);

		Assert.True(Scenes.Click("buttonPausing"));
		Assert.Equal(State.Pause, UI.CurrentState);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Music.isPlaying);
		ScreenPause pause = (ScreenPause)Scenes.CurrentScreen();
		Assert.NotEqual("0", pause.distanceText.text);
		Assert.Equal(Utils.DistanceFormat(Statistics.Instance().TotalDistance), pause.distanceText.text);
		Assert.Equal("0", pause.crashesText.text);
		Assert.True(Statistics.Instance().LevelProgress > 0f);
		// The progress plane sits on the line between the start and end markers at the fraction
		// LevelProgress, away from the start marker.
		Assert.Equal(Vector3.Lerp(pause.levelProgressStart.transform.position, pause.levelProgressEnd.transform.position, Statistics.Instance().LevelProgress), pause.levelProgressPlane.transform.position);
		Assert.NotEqual(pause.levelProgressStart.transform.position, pause.levelProgressPlane.transform.position);
		// A new player has not unlocked power-ups, so the pause screen offers no button for them.
		Assert.DoesNotContain("buttonPowerUps", Scenes.Buttons());
		Vector3 stopped = Plane.transform.position;
		Player.Run(1f);
		Assert.Equal(stopped, Plane.transform.position);

		Scenes.Click("buttonPause");
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Music.isPlaying);
		Scenes.Click("buttonPausing");
		// The test expects the first tapAgain to leave the pause screen up and the second to
		// resume play at full speed.
		Scenes.Click("tapAgain");
		Assert.Equal(State.Pause, UI.CurrentState);
		Scenes.Click("tapAgain");
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.Equal(1f, Time.timeScale);

		// Retry goes back to the bought checkpoint, at rest; restart to the stage's start.
		BuyCheckpoint();
		Scenes.Touch(true);
		Player.Run(1f);
		Scenes.Touch(false);
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonRetry");
		Player.Run(1f);
		Assert.Equal(State.Ingame, UI.CurrentState);
		// Retry puts the plane back at the bought checkpoint at x 60, to 1 decimal; restart asks
		// first, and only the yes answer sends it to x 0.
		Assert.Equal(60f, Plane.transform.position.x, 1);
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonRestart");
		Assert.Equal(State.RestartWarning, UI.CurrentState);
		Scenes.Click("buttonResetNo");
		Assert.Equal(State.Pause, UI.CurrentState);
		Scenes.Click("buttonRestart");
		Scenes.Click("buttonResetYes");
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0f, Plane.transform.position.x, 1);
	}

	[Fact]
	public void AMenuOpenedInPauseContinuesTheGame()
	{
		Fresh.Game();
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonSettings");

		// Continue from Settings, a screen pushed over Pause, goes straight back to play rather
		// than to the pause screen, and leaves no continue button on show.
		Assert.True(Scenes.Click("buttonContinue"));
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("buttonContinue", Scenes.Show());
	}

	[Fact]
	public void TheBackKeyPausesClosesPopUpsAndAsksBeforeQuitting()
	{
		Fresh.Game();
		Back();
		Assert.Equal(State.Pause, UI.CurrentState);
		Assert.Equal(0f, Time.timeScale);

		// The pause screen is a full screen: the back key asks before quitting.
		Back();
		Assert.Equal(State.QuitWarning, UI.CurrentState);
		Scenes.Click("buttonResetNo");
		Assert.Equal(State.Pause, UI.CurrentState);
		Scenes.Click("buttonPause");

		// A pop-up during play (as a locked tile shows) pauses; closing it, either way, resumes.
		UI.ShowPopUp("STR_SRC6");
		Assert.Equal(0f, Time.timeScale);
		Back();
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.False(UI.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		UI.ShowPopUp("STR_SRC6");
		Scenes.Click("buttonClose");
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.Equal(1f, Time.timeScale);

		// From play the first Back pauses and the second asks about quitting; only the yes answer
		// sets QuitRequested.
		Back();
		Back();
		Assert.Equal(State.QuitWarning, UI.CurrentState);
		Assert.False(Player.QuitRequested);
		Scenes.Click("buttonResetYes");
		Assert.True(Player.QuitRequested);
	}

	[Fact]
	public void UnlockedPowerUpsAreUpgradedWithBoltsUpToTheTopLevel()
	{
		StartWithBolts(1, 4);
		// Key 1 marks power-ups as just unlocked, so the run opens on the unlocked notice;
		// buttonMods shows a pop-up and stores key 2.
		Assert.Equal(State.PowerUpsUnlocked, UI.CurrentState);

		Scenes.Click("buttonMods");
		Assert.Equal(State.PopUp, UI.CurrentState);
		Assert.Equal(2, HPlayerPrefs.GetInt("PowerUpsEnabled", 0));
		Scenes.Click("buttonClose");
		Assert.Equal(State.PowerUps, UI.CurrentState);

		UIPowerUpLevel coins = null;
		foreach (UIPowerUpLevel level in Object.FindObjectsOfType<UIPowerUpLevel>())
		{
			if (level.type == PowerUpType.Coins)
			{
				coins = level;
			}
		}
		// Each click buys one coin level for one bolt, and the sprite follows the level: 4 bolts
		// buy levels 1 to 3, the fourth click finds no button at the top level, and 1 bolt is
		// left.
		Scenes.Click("buttonActivateCoins");
		Assert.Equal(1, Boost(PowerUpType.Coins).Level);
		Assert.Same(coins.lvlSprites[1], coins.GetComponent<SpriteRenderer>().sprite);
		Scenes.Click("buttonActivateCoins");
		Scenes.Click("buttonActivateCoins");
		Assert.Equal(3, Boost(PowerUpType.Coins).Level);
		Assert.Same(coins.lvlSprites[3], coins.GetComponent<SpriteRenderer>().sprite);
		Assert.False(Scenes.Click("buttonActivateCoins"));
		Assert.Equal(1, PlayerData.Instance.PowerUpCount);

		// The steering button raises SlowMotion and spends the last bolt; endurance with no bolts
		// opens the in-game shop, and RubberPlane stays at 0.
		Scenes.Click("buttonActivateSteering");
		Assert.Equal(1, Boost(PowerUpType.SlowMotion).Level);
		Assert.Equal(0, PlayerData.Instance.PowerUpCount);
		Scenes.Click("buttonActivateEndurance");
		Assert.Equal(State.PopupShopIngame, UI.CurrentState);
		Assert.Equal(0, Boost(PowerUpType.RubberPlane).Level);
	}

	[Fact]
	public void TheCoinMagnetPullsCoinsFromFartherWithItsLevel()
	{
		StartWithBolts(2, 2);
		Upgrade("buttonActivateCoins");
		// Kinematic, the plane hangs at (12, 5) instead of falling while the magnet works.
		Plane.rigidbody2D.isKinematic = true;
		Fresh.Drop(12f, 5f, 0f);
		Transform far = GameObject.Find("CollectableCoin1").transform;
		Player.Run(1.5f);
		// The coin 8 away is pulled in, the one 13 away only from level 2.
		Assert.Equal(1, PlayerData.Instance.UpcomingCoinCount);
		Assert.Equal(new Vector3(25f, 2.9f, 0f), far.position);

		Upgrade("buttonActivateCoins");
		Player.Run(1.5f);
		Assert.Equal(2, PlayerData.Instance.UpcomingCoinCount);

		// A coin pulled part way when a bought checkpoint ends the magnet flies back and can be
		// collected again.
		Transform last = GameObject.Find("CollectableCoin2").transform;
		Fresh.Drop(20f, 5f, 0.5f);
		// After half a second at (20, 5), the last coin has left its place at (30, 3.2), pulled
		// toward the plane.
		Assert.NotEqual(new Vector3(30f, 3.2f, 0f), last.position);
		Plane.rigidbody2D.isKinematic = false;
		BuyCheckpoint();
		Player.Run(1f);
		// Buying the checkpoint ends the magnet, and a second later the coin is back in place with
		// its collider on.
		Assert.Equal(new Vector3(30f, 3.2f, 0f), last.position);
		Assert.True(last.collider2D.enabled);
	}

	[Fact]
	public void SlowMotionKeepsItsTimeScaleThroughAPause()
	{
		StartWithBolts(2, 1);
		Upgrade("buttonActivateSteering");
		Assert.Equal(SlowMotionPowerUp.slowScale, Time.timeScale);
		Assert.Equal(SlowMotionPowerUp.slowScale, Music.pitch);

		// Losing focus pauses the game at time scale 0; resuming from the pause screen restores
		// slowScale rather than 1.
		Player.ApplicationPause(true);
		Player.Frame();
		Assert.Equal(State.Pause, UI.CurrentState);
		Assert.Equal(0f, Time.timeScale);
		Player.ApplicationPause(false);
		Scenes.Click("buttonPause");
		Assert.Equal(SlowMotionPowerUp.slowScale, Time.timeScale);
	}

	[Fact]
	public void ASlowDownZoneSlowsTheGameWhileThePlaneIsInsideUnlessSlowMotionRuns()
	{
		StartWithBolts(2, 1);
		StageManager.Instance.UnlockStage("Stage2");
		StageManager.Instance.LoadStage("Stage2");
		Player.Run(4f);
		Fresh.Drop(85f, 10f, 0.1f);
		// At x 85 of Stage2 the plane is inside the slow-down zone and time runs at 0.6; at x 110
		// it is out, and time is back at 1.
		Assert.Equal(0.6f, Time.timeScale);
		Fresh.Drop(110f, 10f, 0.1f);
		Assert.Equal(1f, Time.timeScale);

		Upgrade("buttonActivateSteering");
		Fresh.Drop(85f, 10f, 0.1f);
		Fresh.Drop(110f, 10f, 0.1f);
		// With slow motion on, passing in and out of the zone leaves slowScale in place instead of
		// resetting time to 1.
		Assert.Equal(SlowMotionPowerUp.slowScale, Time.timeScale);
	}

	[Fact]
	public void TheRubberPlaneAbsorbsACrashPerLife()
	{
		StartWithBolts(2, 2);
		Upgrade("buttonActivateEndurance");
		// A life added on a later pause shows its icon.
		Upgrade("buttonActivateEndurance");
		Transform icons = GameObject.Find("rubberPlane").transform;
		// Two levels bought in separate pauses give two lives, each shown by an icon at full
		// alpha.
		Assert.Equal(1f, icons.FindChild("1").GetComponent<SpriteRenderer>().color.a);
		SpriteRenderer icon = icons.FindChild("2").GetComponent<SpriteRenderer>();
		Assert.Equal(1f, icon.color.a);

		Dive();
		Player.Run(0.3f);
		Assert.Equal(State.Ingame, UI.CurrentState);
		// The first ground hit costs a life and hides the second icon without leaving play; a
		// further 2 seconds end in a crash.
		Assert.Equal(1, ((RubberPlanePowerUp)Boost(PowerUpType.RubberPlane)).lifes);
		Assert.Equal(0f, icon.color.a);

		Player.Run(2f);
		Assert.Equal(State.Crash, UI.CurrentState);
	}

	[Fact]
	public void PowerUpsEndAtTheNextCheckpointAndOnARestart()
	{
		StartWithBolts(2, 4);
		Upgrade("buttonActivateCoins", "buttonActivateSteering", "buttonActivateEndurance");
		Assert.True(PowerUpManager.Instance.IsEnabled(PowerUpType.RubberPlane));

		BuyCheckpoint();
		foreach (PowerUpType type in new PowerUpType[] { PowerUpType.Coins, PowerUpType.SlowMotion, PowerUpType.RubberPlane })
		{
			// Buying the checkpoint turns off all three power-ups, resets their levels, restores
			// full time and removes the life icons.
			Assert.False(PowerUpManager.Instance.IsEnabled(type));
			Assert.Equal(0, Boost(type).Level);
		}
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("rubberPlane"));

		Upgrade("buttonActivateSteering");
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonRestart");
		Scenes.Click("buttonResetYes");
		// A restart also drops slow motion bought after the checkpoint and brings time back to 1.
		Assert.Equal(0, Boost(PowerUpType.SlowMotion).Level);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PowerUpsOpenedFromTheCrashScreenRetryWhenLeft()
	{
		StartWithBolts(2, 0);
		Dive();
		Player.Run(0.5f);
		Assert.Equal(State.Crash, UI.CurrentState);

		// With no bolts the coin upgrade opens the shop; leaving the power-ups screen after a
		// crash retries, and with no bought checkpoint the plane starts again at x 0.
		Scenes.Click("buttonPowerUps");
		Scenes.Click("buttonActivateCoins");
		Assert.Equal(State.PopupShopIngame, UI.CurrentState);
		Scenes.Click("buttonClose");
		Scenes.Click("buttonPause");
		Player.Run(1f);
		Assert.Equal(State.Ingame, UI.CurrentState);
		Assert.Equal(0f, Plane.transform.position.x, 1);
	}
}
