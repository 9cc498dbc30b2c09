/*
 * Checks the world map: hangar labels, stars and states, the locked, star-locked,
 * under-construction and unlocked cases, the plane's flights between hangars, and the start
 * screens a hangar opens. Static helpers find hangars through their Hangar1 to Hangar4 objects and
 * move the game along. Restart saves and resets the player before Scenes.Start, so keys set
 * between Fresh.Game and Restart are read as a returning player's save. In these tests, hangar 3
 * is the boss hangar and hangar 4 a challenge.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class WorldMapTest
{
	static Hangar Hangar(int number)
	{
		return GameObject.Find("Hangar" + number).GetComponent<Hangar>();
	}

	static int Sprite(Hangar hangar)
	{
		return hangar.GetComponent<tk2dSprite>().spriteId;
	}

	static UIController.MenuState State()
	{
		return UIController.Instance.CurrentState;
	}

	static string PopUpText()
	{
		return Object.FindObjectOfType<ScreenPopUp>().description.text.Replace("\n", " ");
	}

	static string BossLockClip()
	{
		// The clip name of the boss star lock shows whether it is locked, rattling or unlocking.
		return Hangar(3).transform.FindChild("BossStarLock(Clone)").GetComponent<tk2dUISpriteAnimator>().CurrentClip.name;
	}

	// From play, through the pause screen's menu buttons.
	static void OpenMap()
	{
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonLoad");
	}

	// Back from the map to the paused stage and on with it.
	static void BackToPlay()
	{
		Scenes.Click("buttonMenuClose");
		Scenes.Click("buttonPause");
	}

	// Lands the plane on the stage's last checkpoint, which ends the stage.
	static void Finish()
	{
		GameObject.Find("Cplane").transform.position = new Vector3(120f, 2.5f, -5f);
		Player.Run(3f);
	}

	// The app quit and started again on the same save.
	static void Restart()
	{
		// Saving before Player.Reset is what lets values set with HPlayerPrefs during the test
		// reach the next start.
		HPlayerPrefs.Save();
		Player.Reset();
		Scenes.Start();
	}

	// A new player's game, started again on Stage2 and that stage finished, which sets the boss
	// hangar after it building.
	static void FinishStage2()
	{
		Fresh.Game();
		// Stage2 is unlocked and recorded as the last stage, so the restart plays Stage2 and the
		// finish that follows starts building Stage3.
		HPlayerPrefs.SetInt("StageUnlock_Stage2", (int)global::Hangar.State.Unlocked);
		HPlayerPrefs.SetString("LastStage", "Stage2");
		Restart();
		Finish();
	}

	[Fact]
	public void AfterAStageEndTheMapShowsEachHangarAndFliesToTheNextStage()
	{
		Fresh.Game();
		Finish();
		Scenes.Click("buttonNextLevel");

		Assert.Equal(UIController.MenuState.WorldMap, State());
		Hangar first = Hangar(1), next = Hangar(2), boss = Hangar(3);
		Assert.Equal(new[] { "1", "2", "B", "C" }, new[] { first.levelNameText.text, next.levelNameText.text, boss.levelNameText.text, Hangar(4).levelNameText.text });
		Assert.True(first.Stars.gameObject.activeSelf);
		Assert.Equal(2, first.Stars.CurrentFrame);
		Assert.Null(first.GetComponentInChildren<TreasureBox>());
		Assert.NotNull(next.GetComponentInChildren<TreasureBox>());
		Assert.Equal(global::Hangar.State.Locked, boss.LevelState);
		Assert.Equal(HangarParameters.Instance.HangarLocked, Sprite(boss));
		Assert.False(boss.Stars.gameObject.activeSelf);
		Assert.False(boss.InfoBox.activeSelf);
		Assert.True(FlightPath.Instance.Tweening);

		// Four seconds lets the flight end: the plane sits on hangar 2, the map has scrolled it to
		// near y 8, and its start screen is open with Stage2 selected.
		Player.Run(4f);
		Assert.Equal(HangarParameters.Instance.HangarUnlocked, Sprite(next));
		Assert.Equal(next.transform.position, FlightPath.Instance.PlaneMapObject.transform.position);
		Assert.Equal(8f, next.transform.parent.parent.localPosition.y, 0.5f);
		Assert.Equal(UIController.MenuState.StageStart, State());
		Assert.Equal("Stage2", StageManager.Instance.SelectedStage);

		// A flight with no wait starts at once.
		FlightPath.Instance.FlyToHangar(first, 0f);
		Player.Run(3f);
		Assert.False(FlightPath.Instance.Tweening);
		Assert.Equal(first.transform.position, FlightPath.Instance.PlaneMapObject.transform.position);
	}

	[Fact]
	public void TheStageEndShowsTheStarsItGivesAndTheMapTheirTotal()
	{
		Fresh.Game();
		Finish();
		Player.Run(5f);
		Assert.Contains("  stars: 3\n", Scenes.Show());
		Scenes.Click("buttonNextLevel");
		Assert.Contains("  textTotalStars: 3\n", Scenes.Show());
	}

	[Fact]
	public void TheFsmTakesAHangarFromLockedThroughUnlockingToUnlocked()
	{
		Fresh.Game();
		OpenMap();
		Hangar next = Hangar(2);
		Assert.Equal(global::Hangar.State.Locked, next.LevelState);
		BackToPlay();
		Finish();
		Scenes.Click("buttonNextLevel");

		// Right after the stage end the hangar is in Transition with its animation playing; a
		// second later it is Unlocked and its info box shows.
		Assert.Equal(global::Hangar.State.Transition, next.LevelState);
		Assert.True(next.transitionAnim.gameObject.activeSelf);
		Assert.True(next.transitionAnim.Playing);
		Player.Run(1f);
		Assert.Equal(global::Hangar.State.Unlocked, next.LevelState);
		Assert.False(next.transitionAnim.gameObject.activeSelf);
		Assert.True(next.InfoBox.activeSelf);
	}

	[Fact]
	public void ALockedOrStarLockedHangarSaysWhyAndEnoughStarsOpenTheBossLockForGood()
	{
		Fresh.Game();
		// Stage3 is unlocked, so the boss hangar's only remaining lock is its stars.
		HPlayerPrefs.SetInt("StageUnlock_Stage3", (int)global::Hangar.State.Unlocked);
		// The first two stages flown with many crashes: two stars each.
		foreach (string stage in new[] { "Stage_Stage1", "Stage_Stage2" })
		{
			HPlayerPrefs.SetInt(stage + "Crashes", 3);
			HPlayerPrefs.SetFloat(stage + "Distance", 130f);
		}
		Restart();
		OpenMap();
		Scenes.Click("hangar2");
		Assert.Equal(UIController.MenuState.PopUp, State());
		Assert.StartsWith("This hangar is locked.", PopUpText());
		Scenes.Click("buttonClose");
		Scenes.Click("hangar3");
		// Two stars on each of two stages leave the boss one star short, so its lock clip stays
		// StarbaLocked.
		Assert.Equal("Collect 1 more stars to open the boss stage.", PopUpText());
		Assert.Equal("StarbaLocked", BossLockClip());
		Scenes.Click("buttonClose");

		BackToPlay();
		// Finishing the stage in play raises the star total enough: after the flight and closing
		// the start screen the lock rattles, and clicking the hangar unlocks it and opens the boss
		// start screen.
		Finish();
		Scenes.Click("buttonNextLevel");
		Player.Run(4f);
		Scenes.Click("buttonClose");
		Assert.Equal("StarbaRattle", BossLockClip());
		Scenes.Click("hangar3");
		Player.Run(1f);
		Assert.Equal("StarbaUnlock", BossLockClip());
		// The open state is saved, so after a restart the lock object is no longer added to hangar
		// 3.
		Assert.Equal(1, HPlayerPrefs.GetInt("HangarBoss_Stage3_open", 0));
		Assert.Equal(UIController.MenuState.StageStartBoss, State());

		Restart();
		Assert.Null(Hangar(3).transform.FindChild("BossStarLock(Clone)"));
	}

	[Fact]
	public void AnUnlockedHangarOpensTheStartScreenOfItsTypeAndFlyLoadsItsStage()
	{
		Fresh.Game();
		HPlayerPrefs.SetInt("StageUnlock_Stage2", (int)global::Hangar.State.Unlocked);
		HPlayerPrefs.SetInt("StageUnlock_Challenge00", (int)global::Hangar.State.Unlocked);
		Restart();
		OpenMap();
		// Hangar 4 opens the challenge start screen, which shows its retries.
		Scenes.Click("hangar4");
		Player.Run(1f);
		Assert.Equal(UIController.MenuState.StageStartChallenge, State());
		Assert.Equal("25", Object.FindObjectOfType<ScreenStageStartChallenge>().textRetriesValue.text);
		Scenes.Click("buttonClose");

		// A normal hangar waits on the map while the plane flies to it, and after a second shows
		// the stage start with no distance flown yet.
		Scenes.Click("hangar2");
		Assert.Equal(UIController.MenuState.WorldMap, State());
		Player.Run(1f);
		ScreenStageStart start = Object.FindObjectOfType<ScreenStageStart>();
		Assert.Equal(UIController.MenuState.StageStart, State());
		Assert.Equal("2. Green Valley", start.textStageName.text);
		Assert.Equal("-", start.textDistance.text);
		Assert.Equal(1, start.difficulty.CurrentFrame);
		Hangar next = Hangar(2);
		Assert.True(next.transform.FindChild("SagaMapLevelSelected(Clone)").gameObject.activeSelf);

		Scenes.Click("buttonFly");
		Assert.Equal(UIController.MenuState.Loading, State());
		Assert.Equal(next.transform.position, FlightPath.Instance.PlaneMapObject.transform.position);
		Player.Run(4f);
		Assert.Equal(UIController.MenuState.Ingame, State());
		Assert.Equal("Stage2", StageManager.Instance.CurrentStage);
	}

	[Fact]
	public void TheStageDetailsFromPauseShowTheStageInPlayWhateverTheMapSelected()
	{
		Fresh.Game();
		HPlayerPrefs.SetInt("StageUnlock_Challenge00", (int)global::Hangar.State.Unlocked);
		Restart();
		OpenMap();
		// Selecting the challenge on the map must not change which stage the pause screen's
		// details describe.
		Scenes.Click("hangar4");
		Player.Run(1f);
		Scenes.Click("buttonClose");
		Scenes.Click("buttonMenuClose");
		Assert.True(Scenes.Click("buttonLevelStats"));
		Assert.Equal("1. Take-off", Object.FindObjectOfType<ScreenStageStart>().textStageName.text);
	}

	[Fact]
	public void FlyOnTheStageAlreadyRunningResumesIt()
	{
		Fresh.Game();
		GameObject stage = StageManager.Instance.CurrentStageRoot;
		OpenMap();
		Scenes.Click("hangar1");
		Assert.Equal(UIController.MenuState.StageStart, State());
		Scenes.Click("buttonFly");

		Assert.Equal(UIController.MenuState.Ingame, State());
		Assert.False(UIController.Instance.IsPaused);
		// Flying the stage already in play resumes it unpaused on the same root object instead of
		// loading it again.
		Assert.Same(stage, StageManager.Instance.CurrentStageRoot);
	}

	[Fact]
	public void AStageBuiltAfterItsUnlockCountsDownThenOpensAndStaysOpen()
	{
		FinishStage2();
		Assert.Equal((int)global::Hangar.State.InConstruction, HPlayerPrefs.GetInt("StageUnlock_Stage3", 0));

		Restart();
		Hangar boss = Hangar(3);
		Assert.Equal(global::Hangar.State.InConstruction, boss.LevelState);
		Assert.Equal(HangarParameters.Instance.HangarUnderConstruction, Sprite(boss));
		string left = boss.InfoBox.GetComponentInChildren<TextMesh>().text;
		// The pattern allows 10 to 59 seconds left, so the 61 seconds run below passes the end of
		// the build.
		Assert.Matches(new Regex("^00:00:[1-5][0-9]$"), left);
		Scenes.Click("hangar3");
		Assert.Equal("This hangar is under construction. It will be ready in " + left + ".", PopUpText());
		Scenes.Click("buttonClose");

		Player.Run(61f);
		Assert.Equal(global::Hangar.State.Unlocked, boss.LevelState);
		Assert.Equal((int)global::Hangar.State.Unlocked, HPlayerPrefs.GetInt("StageUnlock_Stage3", 0));
		Restart();
		Assert.Equal(global::Hangar.State.Unlocked, Hangar(3).LevelState);
	}

	[Fact]
	public void AStageBuiltWhileTheGameWasClosedOpensForGood()
	{
		FinishStage2();
		// The build start is saved under a key that holds the stage's hangar number; two minutes
		// back is past the build time, so the restart finds the build finished and saves Stage3 as
		// unlocked.
		HPlayerPrefs.SetString("HangarBuilder" + StageManager.Instance.GetStageHangar("Stage3").StageNumber + "_time", System.DateTime.Now.AddMinutes(-2).ToBinary().ToString());

		Restart();
		Assert.Equal(global::Hangar.State.Unlocked, Hangar(3).LevelState);
		Assert.Equal((int)global::Hangar.State.Unlocked, HPlayerPrefs.GetInt("StageUnlock_Stage3", 0));
	}

	[Fact]
	public void ASavedStageTheMapNoLongerHasFallsBackToTheFirstHangar()
	{
		Fresh.Game();
		HPlayerPrefs.SetString("CompletedStage", "StageGone");
		Restart();

		Assert.Equal(UIController.MenuState.WorldMap, State());
		// A saved completed stage that the map lacks is deleted, and the plane and selection go
		// back to hangar 1, while hangar 2 stays locked.
		Assert.False(HPlayerPrefs.HasKey("CompletedStage"));
		Assert.Equal(Hangar(1).transform.position, FlightPath.Instance.PlaneMapObject.transform.position);
		Assert.True(Hangar(1).transform.FindChild("SagaMapLevelSelected(Clone)").gameObject.activeSelf);
		Scenes.Click("hangar2");
		Assert.Equal(UIController.MenuState.PopUp, State());
	}
}
