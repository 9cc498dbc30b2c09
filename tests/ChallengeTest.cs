/*
 * Plays the challenge stage, the flight instructor offer and the elements of the second stage
 * through simulated clicks, touches and time, then checks screen states, saved counters and
 * records. ChallengeStart and Stage2 start a new player's game and run an optional prepare step
 * before the stage opens, so values planted in HPlayerPrefs are read by the screens that follow.
 * Challenge and Stage2 then take off with a short touch. CrashAt and Crashes end flights at a
 * chosen x, and Tries, Board and StatusFrame read back what a crash left behind. Today's challenge
 * tries live under Day_Challenge00_count, for the day stored under Day_Challenge00.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using State = UIController.MenuState;

public class ChallengeTest
{
	static GameObject Plane { get { return GameObject.Find("Cplane"); } }

	static void Is(State state)
	{
		Assert.Equal(state, UIController.Instance.CurrentState);
	}

	static bool InstructorShown()
	{
		return UnityEngine.Object.FindObjectOfType<FlightInstructor>().IsShown;
	}

	static int Tries()
	{
		// Today's tries left on the challenge, as Statistics holds them; a fresh day gives 25 in
		// these tests.
		return Statistics.Instance().GetStageTries("Challenge00");
	}

	/// <summary>
	/// A new player's game, prepared further, with the challenge stage unlocked and its start
	/// screen opened from the world map.
	/// </summary>
	static void ChallengeStart(Action prepare = null)
	{
		Fresh.Game();
		if (prepare != null)
		{
			prepare();
		}
		// The unlock comes after prepare, so the planted values are in place before the stage and
		// its start screen are set up.
		StageManager.Instance.UnlockStage("Challenge00");
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonLoad");
		// Pause, then load, opens the world map; each Run(1f) lets a second pass before the next
		// click.
		Player.Run(1f);
		Scenes.Click("hangar4");
		Player.Run(1f);
	}

	static void Challenge(Action prepare = null)
	{
		ChallengeStart(prepare);
		Scenes.Click("buttonFly");
		// Gives the loaded stage four seconds before the first touch.
		Player.Run(4f);
		Fly();
	}

	static void Fly()
	{
		Scenes.Touch(true);
		Player.Run(0.2f);
		Scenes.Touch(false);
	}

	/// <summary>
	/// Puts the flying plane high above x for a frame, then into the ground there.
	/// </summary>
	static void CrashAt(float x)
	{
		// z stays at -5 in both placements. The frame spent at height 3 puts the plane above x
		// before it is moved to 0.1, and Run(0.1f) lets the crash be handled.
		Plane.transform.position = new Vector3(x, 3f, -5f);
		Player.Frame();
		Plane.transform.position = new Vector3(x, 0.1f, -5f);
		Player.Run(0.1f);
	}

	static RetryButton Retry(GameObject transport)
	{
		return transport.GetComponentInChildren<RetryButton>();
	}

	static int StatusFrame()
	{
		return GameObject.Find("ScreenCrash/statusBox").GetComponent<tk2dSpriteAnimator>().CurrentFrame;
	}

	static List<long> Board(string name)
	{
		List<long> points = new List<long>();
		// An empty user list and the "level" kind fetch the board given by name. The scores arrive
		// through the callback during Player.Frame, and errors are ignored, so a failed fetch
		// gives an empty list.
		MilenorLeaderboard.FetchScores(new string[0], "level", name, l => l.ForEach(s => points.Add(s.Score.Points)), e => { });
		Player.Frame();
		return points;
	}

	/// <summary>
	/// A new player's game, prepared further, flying in the second stage.
	/// </summary>
	static void Stage2(Action prepare = null)
	{
		Fresh.Game();
		if (prepare != null)
		{
			prepare();
		}
		StageManager.Instance.UnlockStage("Stage2");
		StageManager.Instance.LoadStage("Stage2");
		// Four seconds for the stage before the first touch, as in Challenge.
		Player.Run(4f);
		Fly();
	}

	// --- Challenge stages ---

	[Fact]
	public void TheChallengeStartScreenShowsTodaysTriesAndTheBestAndFlyLoadsTheStage()
	{
		ChallengeStart();

		Is(State.StageStartChallenge);
		// A fresh day shows 25 tries, and with no flight yet the best distance is 0.
		Assert.Equal("25", Fresh.Text("ScreenStageStartChallenge/textRetriesValue"));
		Assert.Equal("0", Fresh.Text("ScreenStageStartChallenge/textDistanceValue"));
		Scenes.Click("buttonFly");
		Player.Run(4f);
		Assert.Equal("Challenge00", StageManager.Instance.CurrentStage);
		Is(State.Ingame);
	}

	[Fact]
	public void TheChallengeFlownTwiceInARowGivesWayToTheNextStage()
	{
		// Stage2 is unlocked in prepare so that hangar2 can be clicked later.
		Challenge(() => StageManager.Instance.UnlockStage("Stage2"));
		CrashAt(30f);
		// From the crash screen, buttonLoad leads to the world map, and the challenge is flown a
		// second time from there.
		Scenes.Click("buttonLoad");
		Scenes.Click("hangar4");
		Player.Run(1f);
		Scenes.Click("buttonFly");
		Player.Run(4f);
		Is(State.Ingame);

		Scenes.Click("buttonPausing");
		Scenes.Click("buttonLoad");
		Scenes.Click("hangar2");
		Player.Run(1f);
		Scenes.Click("buttonFly");
		Player.Run(4f);
		Is(State.Ingame);
		// Loading Stage2 leaves no Challenge00 object behind.
		Assert.Null(GameObject.Find("Challenge00"));
	}

	[Fact]
	public void WithNoTriesLeftFlyOpensNoMoreRetriesWhereACoinBuysTen()
	{
		// A count of 0 for today empties the tries before the start screen reads them.
		ChallengeStart(() => HPlayerPrefs.SetInt("Day_Challenge00_count", 0));
		Assert.Equal("0", Fresh.Text("ScreenStageStartChallenge/textRetriesValue"));

		Scenes.Click("buttonFly");
		Is(State.NoMoreRetries);
		// The okay button stays hidden on this path. The buy spends the single starting coin on 10
		// tries.
		Assert.False(UnityEngine.Object.FindObjectOfType<ScreenNoMoreRetries>().okayButton.activeSelf);
		Scenes.Click("buttonBuyYes");
		Is(State.StageStartChallenge);
		Assert.Equal("10", Fresh.Text("ScreenStageStartChallenge/textRetriesValue"));
		Assert.Equal(0, PlayerData.Instance.CoinCount);
	}

	[Fact]
	public void EachCrashUsesATryAndRecordsTodaysAndTheAlltimeBest()
	{
		Challenge();
		CrashAt(40f);

		Is(State.Crash);
		Assert.Equal(24, Tries());
		Statistics.StageRecord record = Statistics.Instance().GetStageRecord("Challenge00");
		// A crash at 40 gives a distance of about 40, shown as "40". The board holds it cast to
		// long, which cuts off the fraction, so 40.3 becomes 40.
		Assert.InRange(record.challengeAlltimeDistance, 39f, 41f);
		Assert.Equal(record.challengeAlltimeDistance, record.challengeTodayDistance);
		Assert.Equal(new List<long> { (long)record.challengeAlltimeDistance }, Board("Challenge4"));
		Assert.Equal("40", Fresh.Text("ScreenCrash/crashesText"));
		Assert.Equal(2, StatusFrame());
		Assert.Equal("24 left", Retry(UIController.Instance.transportCrash).counterText.text);

		Scenes.Click("buttonRetry");
		// A shorter flight, to 20, uses a second try but leaves today's best at the first distance
		// and the shown best at "40".
		CrashAt(20f);
		Assert.Equal(23, Tries());
		Assert.Equal(record.challengeAlltimeDistance, Statistics.Instance().GetStageRecord("Challenge00").challengeTodayDistance);
		Assert.Equal("40", Fresh.Text("ScreenCrash/crashesText"));
		Assert.Equal(1, StatusFrame());
	}

	[Fact]
	public void AtZeroTriesTheCrashScreenOpensNoMoreRetriesWhereNoCoinsOpenTheShopAndOkayTheWorldMap()
	{
		Challenge(() =>
		{
			// One try left and no coins, so the crash uses the last try.
			HPlayerPrefs.SetInt("Day_Challenge00_count", 1);
			HPlayerPrefs.SetInt("PlayerDataCoinCount", 0);
		});
		CrashAt(30f);

		Assert.Equal(0, Tries());
		// With no tries, the retry button shows frame 2 and does not take a click.
		Assert.Equal(2, Retry(UIController.Instance.transportCrash).button.CurrentFrame);
		Assert.False(Scenes.Click("buttonRetry"));
		Scenes.Click("buttonRestart");
		Is(State.NoMoreRetries);
		// With no coins, the buy opens the shop; closing it buys nothing, and okay leaves for the
		// world map.
		Scenes.Click("buttonBuyYes");
		Is(State.PopupShopIngame);
		Scenes.Click("buttonClose");
		Assert.Equal(0, Tries());
		Scenes.Click("buttonOkay");
		Is(State.WorldMap);
	}

	[Fact]
	public void TriesBoughtAfterAVisitToTheWorldMapGoToTheChallengeBeingPlayed()
	{
		// One try left; the crash uses it.
		Challenge(() => HPlayerPrefs.SetInt("Day_Challenge00_count", 1));
		CrashAt(30f);
		// A visit to the world map and to stage 1's hangar, closed again, before any tries are
		// bought.
		Scenes.Click("buttonLoad");
		Player.Run(1f);
		Scenes.Click("hangar1");
		Player.Run(1f);
		Scenes.Click("buttonClose");
		Scenes.Click("buttonMenuClose");

		Scenes.Click("tapAgain");
		// The tries bought here go to Challenge00, although hangar1 was opened last.
		Scenes.Click("buttonBuyYes");
		Is(State.Crash);
		Assert.Equal(10, Tries());
		Assert.True(Scenes.Click("buttonRetry"));
		Is(State.Ingame);
	}

	[Fact]
	public void RetryFromThePauseScreenUsesATry()
	{
		Challenge();
		Scenes.Click("buttonPausing");
		// The pause screen's retry button shows the same counter as the crash screen's.
		Assert.Equal("25 left", Retry(UIController.Instance.transportPause).counterText.text);

		Scenes.Click("buttonRetry");
		Is(State.Ingame);
		Assert.Equal(24, Tries());
	}

	[Fact]
	public void ANewDayGivesTheDailyTriesBackAndClearsOnlyTodaysBest()
	{
		Challenge();
		CrashAt(40f);
		Scenes.Click("buttonRetry");
		// DayOfYear % 365 + 1 is never today (day 365 gives 1), so the game sees a new day when
		// the pause screen opens.
		HPlayerPrefs.SetInt("Day_Challenge00", DateTime.Now.DayOfYear % 365 + 1);
		Scenes.Click("buttonPausing");

		Assert.Equal("25 left", Retry(UIController.Instance.transportPause).counterText.text);
		Assert.Equal("40", Fresh.Text("ScreenPause/crashesText"));
		Assert.Equal(0f, Statistics.Instance().GetStageRecord("Challenge00").challengeTodayDistance);
		// Today's best is reset both in the record and in its saved key; the default of -1 makes a
		// missing key fail the check.
		Assert.Equal(0f, HPlayerPrefs.GetFloat("Stage_Challenge00ChallengeTodayDistance", -1f));
	}

	[Fact]
	public void TheChallengeDistanceRunsAlongTheAxisItsStageNames()
	{
		Challenge();
		// Challenge00 runs sideways. The flags are then switched by hand so the same drop is
		// measured along the other axes.
		Assert.True(ChallegeMode.Instance.sideWays);
		Fresh.Drop(-30f, 25f, Player.FrameTime);
		Assert.InRange(Statistics.Instance().TotalDistance, 29.5f, 30.5f);

		ChallegeMode.Instance.sideWays = false;
		ChallegeMode.Instance.upWards = true;
		Fresh.Drop(-30f, 25f, Player.FrameTime);
		Assert.InRange(Statistics.Instance().TotalDistance, 23f, 24f);

		// DownWards is set while upWards is still true. With it set, the first drop measures 0,
		// and only the drop whose second argument is -20 adds distance.
		ChallegeMode.Instance.DownWards = true;
		Fresh.Drop(-30f, 25f, Player.FrameTime);
		Assert.Equal(0f, Statistics.Instance().TotalDistance);
		Fresh.Drop(-30f, -20f, Player.FrameTime);
		Assert.InRange(Statistics.Instance().TotalDistance, 21f, 22f);
	}

	// --- The flight instructor ---

	static void Crashes(int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Each round retries and crashes again at 10, so Crashes(n) adds n crashes.
			Scenes.Click("buttonRetry");
			CrashAt(10f);
		}
	}

	[Fact]
	public void EveryTwentyFifthCrashOffersTheFlightInstructorWhichACoinTurnsOnForGood()
	{
		Fresh.Game();
		Fly();
		CrashAt(10f);
		// Fly and CrashAt make crash 1 and 23 more make 24, which still shows the plain crash
		// screen; the 25th opens the offer.
		Crashes(23);
		Is(State.Crash);
		Crashes(1);
		Is(State.FlightControl);

		// The starting coin pays for the instructor, and 25 more crashes bring no new offer.
		Scenes.Click("buttonBuyYes");
		Is(State.Crash);
		Assert.Equal(0, PlayerData.Instance.CoinCount);
		Assert.True(InstructorShown());
		Crashes(25);
		Is(State.Crash);

		Scenes.Click("buttonRetry");
		StageManager.Instance.UnlockStage("Stage2");
		StageManager.Instance.LoadStage("Stage2");
		Player.Run(4f);
		// After the purchase, the instructor is shown in another stage too.
		Assert.True(InstructorShown());
	}

	[Fact]
	public void WithoutCoinsTheFlightInstructorOfferOpensTheShopAndCloses()
	{
		// No coins, and 1 + 24 = 25 crashes bring the offer, whose yes opens the shop instead.
		Stage2(() => HPlayerPrefs.SetInt("PlayerDataCoinCount", 0));
		CrashAt(10f);
		Crashes(24);

		Scenes.Click("buttonBuyYes");
		Is(State.PopupShopIngame);
		Scenes.Click("buttonClose");
		// Closing the shop goes back to the offer, and closing the offer goes to the crash screen
		// without the instructor.
		Is(State.FlightControl);
		Scenes.Click("buttonClose");
		Is(State.Crash);
		Assert.False(InstructorShown());
	}

	// --- Tutorials and stage elements ---

	[Fact]
	public void ATutorialPopUpShowsItsTextOnceWhenThePlaneFirstEntersIt()
	{
		Stage2();
		Fresh.Drop(8f, 10f, 0.1f);
		Is(State.Ingame);
		// The pop-up comes half a second after the plane enters the trigger.
		Player.Run(0.5f);
		Is(State.PopUp);
		Assert.StartsWith("Land gently on a checkpoint", Fresh.Text("ScreenPopUp/description"));

		Scenes.Click("buttonClose");
		Is(State.Ingame);
		Fresh.Drop(20f, 10f, 0.1f);
		// Flying elsewhere and then into the same place again brings no second pop-up.
		Fresh.Drop(8f, 10f, 0.7f);
		Is(State.Ingame);
	}

	[Fact]
	public void ATutorialArrowFadesAwayOnceThePlaneEntersIt()
	{
		Stage2();
		GameObject arrow = GameObject.Find("arrow");
		Fresh.Drop(12f, 10f, 0.25f);
		// Alpha halfway through the fade. The arrow is found by the name "arrow", and the
		// TutorialArrow object is gone a second later.
		Assert.InRange(arrow.renderer.material.color.a, 0.4f, 0.6f);
		Player.Run(1f);
		Assert.Null(GameObject.Find("TutorialArrow"));
	}

	[Fact]
	public void MovingBlocksStartAndStopOnTheirTriggersAndGoBackOnARetryOrReset()
	{
		Stage2();
		Transform block = GameObject.Find("block").transform;
		Fresh.Drop(60f, 10f, 0.5f);
		// The block sits at exactly 3 until its trigger, since Assert.Equal compares the floats
		// exactly.
		Assert.Equal(3f, block.position.y);

		Fresh.Drop(70f, 10f, 0.5f);
		Assert.InRange(block.position.y, 4.5f, 5.5f);
		Fresh.Drop(100f, 10f, 0.1f);
		float stopped = block.position.y;
		Player.Run(0.5f);
		// After its stop trigger, the block keeps its height for half a second.
		Assert.Equal(stopped, block.position.y);

		CrashAt(20f);
		Scenes.Click("buttonRetry");
		Assert.Equal(3f, block.position.y);
		Fresh.Drop(70f, 10f, 0.5f);
		CrashAt(20f);
		Scenes.Click("buttonRestart");
		Scenes.Click("buttonResetYes");
		Player.Run(0.5f);
		// A retry and a reset both put the block back at exactly 3.
		Assert.Equal(3f, block.position.y);
	}

	[Fact]
	public void TheLiftGoesToItsEndAndBackAndTheFanTurns()
	{
		Stage2();
		CrashAt(35f);
		Transform lift = GameObject.Find("Lift").transform;
		Transform fan = GameObject.Find("Fan").transform;
		// low starts above and high below any lift height, so the first frame replaces both.
		float low = 99f, high = 0f, angle = fan.eulerAngles.z;
		for (int i = 0; i < 4 * 60; i++)
		{
			Player.Frame();
			low = Mathf.Min(low, lift.position.y);
			high = Mathf.Max(high, lift.position.y);
		}
		Assert.InRange(low, 3f, 3.1f);
		Assert.InRange(high, 7.9f, 8f);
		Player.Run(1f);
		// Adding 360 before % keeps the turn positive across the wrap at 0/360: from 300 to 30
		// gives (30 - 300 + 360) % 360 = 90.
		Assert.InRange((fan.eulerAngles.z - angle + 360f) % 360f, 89f, 91f);
	}

	[Fact]
	public void APlaneFlownIntoTheLiftCrashesAndRidesOnIt()
	{
		Stage2();
		Transform lift = GameObject.Find("Lift").transform;
		// One unit left of the lift's position, at its height.
		Fresh.Drop(lift.position.x - 1f, lift.position.y, 0.1f);
		Is(State.Crash);
		// The crash makes the plane a child of the lift, so their offset stays exactly the same
		// while the lift moves.
		Assert.Same(lift, Plane.transform.parent);
		Vector3 offset = Plane.transform.position - lift.position;
		Player.Run(0.5f);
		Assert.Equal(offset, Plane.transform.position - lift.position);
	}

	[Fact]
	public void AWindZonePushesThePlaneItsWay()
	{
		Stage2();
		Fresh.Drop(95f, 10f, 0.5f);
		float outside = Plane.rigidbody2D.velocity.y;
		Fresh.Drop(90f, 10f, 0.5f);
		// Inside the zone, the vertical speed must be more than 4 above the speed outside it.
		Assert.True(Plane.rigidbody2D.velocity.y > outside + 4f);
	}

	[Fact]
	public void RainSoundFadesInInsideItsZoneAndOutAfterwards()
	{
		Stage2();
		AudioSource rain = GameObject.Find("Rain").audio;
		Fresh.Drop(45f, 10f, 0.1f);
		Assert.True(rain.isPlaying);
		Assert.True(rain.volume < 0.1f);
		Player.Run(0.5f);
		// Inside the zone, the sound starts quietly and reaches 0.1 to 0.12 within half a second.
		Assert.InRange(rain.volume, 0.1f, 0.12f);

		// After leaving the zone, it plays on briefly and has stopped 0.2 s later.
		Fresh.Drop(30f, 10f, 0.05f);
		Assert.True(rain.isPlaying);
		Player.Run(0.2f);
		Assert.False(rain.isPlaying);
	}

	[Fact]
	public void CrashingIntoALockedTileTellsWhyOverTheCrashScreen()
	{
		Stage2();
		Fresh.Drop(105f, 1.2f, 0.1f);

		// The pop-up giving the reason comes before the crash screen, without pausing the game.
		Is(State.PopUp);
		Assert.False(UIController.Instance.IsPaused);
		Scenes.Click("buttonClose");
		Is(State.Crash);
	}
}
