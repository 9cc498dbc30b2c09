/*
 * Drives whole play sessions through Fresh, Scenes and Player to test the rewarded-video
 * checkpoint offer, the daily limit on video watches, the rating prompt and the analytics lines
 * the game prints. Most tests first build a save with QuitWith, so the values they plant are
 * stored before Scenes.Start launches the game again and reads them. Printed output is captured
 * with Fresh.Printed. It is matched with Contains, or with Count, which counts the printed lines
 * that begin with a given text.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AdsTest
{
	static int Count(string printed, string line)
	{
		// The pattern is anchored with ^ and Multiline, so it matches only at the start of each
		// line, and the text is escaped. Callers end the text with a space so that one event name
		// is not counted as the start of a longer one.
		return Regex.Matches(printed, "^" + Regex.Escape(line), RegexOptions.Multiline).Count;
	}

	/// <summary>
	/// A player's first game, quit with saves that hold what the test needs; Scenes.Start then
	/// launches it again.
	/// </summary>
	static void QuitWith(Action saves)
	{
		Fresh.Game();
		Player.Quit();
		// The saves run after Player.Quit, so they come after whatever the quit itself stored.
		// PlayerPrefs.Save then keeps them for the next launch.
		saves();
		PlayerPrefs.Save();
	}

	// A save on which the rating is due: three days since the first use (two are asked) and one significant event to go.
	static void RatingDue()
	{
		QuitWith(() =>
		{
			// The date is stored as ticks in a string, since PlayerPrefs has no setter for a long.
			PlayerPrefs.SetString("AppiraterFirstUseDate", DateTime.Now.AddDays(-3).Ticks.ToString());
			PlayerPrefs.SetInt("AppiraterSignificantEventCount", 23);
		});
	}

	static void AdWatchesLeft(int day, int count)
	{
		// The day a count belongs to and the count itself; a day other than today makes the game
		// restore the day's watches.
		HPlayerPrefs.SetInt("ios8rewards", day);
		HPlayerPrefs.SetInt("ios8rewards_count", count);
	}

	[Fact]
	public void AWatchedVideoGivesThePaidCheckpointForFree()
	{
		// None left from another day: the day's five come back.
		QuitWith(() => AdWatchesLeft(DateTime.Now.DayOfYear % 365 + 1, 0));
		Scenes.Start();
		string printed = Fresh.Printed(() =>
		{
			Fresh.Drop(60f, 1.5f, 3f);
			Assert.True(Scenes.Click("buttonWatchAd"));
			Assert.Equal(UIController.MenuState.IOS8Reward, UIController.Instance.CurrentState);
			// The movie sends the app to the background until it ends.
			Player.ApplicationPause(true);
			// Each change of the pause state gets a frame, so the game handles it before the next
			// one.
			Player.Frame();
			Player.ApplicationPause(false);
			Player.Frame();
		});

		// The five restored for the new day, less the one watched, leave 4.
		Assert.Equal(4, HPlayerPrefs.GetInt("ios8rewards_count", 0));
		Assert.Contains("PlayFullScreenMovie: reward_video.mp4", printed);
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		Assert.True(GameObject.Find("Checkpoint2").GetComponent<safezone>().isBought);
		// The video paid for the checkpoint, so the single starting coin is still there.
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.Contains("[boughtWithVideoAdds, true]", printed);
		Assert.DoesNotContain("Error:", printed);
	}

	[Fact]
	public void PastFiveWatchesADayTheOfferShowsTheNoVideoPopUp()
	{
		// Today's day with a count of 0: no watches are left.
		QuitWith(() => AdWatchesLeft(DateTime.Now.DayOfYear, 0));
		Scenes.Start();
		Fresh.Drop(60f, 1.5f, 3f);

		Assert.True(Scenes.Click("buttonWatchAd"));

		Assert.Equal(UIController.MenuState.PopUp, UIController.Instance.CurrentState);
		Assert.Contains("No videos available", Scenes.Show());
		Assert.False(GameObject.Find("Checkpoint2").GetComponent<safezone>().isBought);
		// Without the key, the default of 5 would come back, so 0 shows the stored count stayed as
		// it was.
		Assert.Equal(0, HPlayerPrefs.GetInt("ios8rewards_count", 5));
	}

	[Fact]
	public void EachEventOfAPlayIsLoggedOnceToBothServices()
	{
		RatingDue();
		string printed = Fresh.Printed(() =>
		{
			Scenes.Start();
			// The shop and a link, from the pause screen, then back to the game.
			foreach (string button in new string[] { "buttonPausing", "buttonStore", "buttonSettings", "textEula", "buttonMenuClose", "tapAgain", "tapAgain" })
			{
				Assert.True(Scenes.Click(button));
			}
			Fresh.Drop(20f, 2.6f, 0.2f);
			Fresh.Drop(50f, 0.5f, 2f);
			Scenes.Click("tapAgain");
			Scenes.Click("tapAgain");
			Player.Run(1f);
			Fresh.Drop(30f, 3.2f, 0.2f);
			Fresh.Drop(120f, 1.5f, 4f);
			Assert.True(RENROREX.Appirater.Answer("later"));
		});

		// Session 2, because the first game inside QuitWith was session 1.
		Assert.Contains("SkynestAnalytics: SessionStarted [Session_ID, 2]", printed);
		Assert.Contains("Flurry: CoinsLost [Session_ID, 2], [coinCount, 1]", printed);
		Assert.Contains("SkynestAnalytics: LinkClicked [Session_ID, 2], [Button, textEula]", printed);
		Assert.Contains("Rate this app", printed);
		foreach (string name in new string[] { "StageStarted", "ShopEntered", "LinkClicked", "CoinsLost", "CoinsEarned", "StageFinished", "AppratingRemindLater" })
		{
			// Each event name must appear exactly once per service, however many screens were
			// passed.
			Assert.Equal(1, Count(printed, "SkynestAnalytics: " + name + " "));
			Assert.Equal(1, Count(printed, "Flurry: " + name + " "));
		}
		// These events differ from the rest: coins were picked up twice, three checkpoints were
		// reached, and the crash is named PlaneCrashed on one service and PlaneCrashes on the
		// other.
		Assert.Equal(2, Count(printed, "Flurry: CoinCollected "));
		Assert.Equal(3, Count(printed, "SkynestAnalytics: CheckpointReached "));
		Assert.Equal(1, Count(printed, "SkynestAnalytics: PlaneCrashed "));
		Assert.Equal(1, Count(printed, "Flurry: PlaneCrashes "));
	}

	[Fact]
	public void TheRatingQuestionWaitsForThePlayersAnswerAndRunsItsHandler()
	{
		RatingDue();
		string printed = Fresh.Printed(() =>
		{
			Scenes.Start();
			Fresh.Drop(120f, 1.5f, 4f);
			// The test expects Answer to find the prompt waiting; "rate" must fire the accepted
			// event and not the remind-later one.
			Assert.True(RENROREX.Appirater.Answer("rate"));
		});

		Assert.Contains("Rate this app", printed);
		Assert.Equal(1, Count(printed, "SkynestAnalytics: AppratingAccepted "));
		Assert.Equal(0, Count(printed, "SkynestAnalytics: AppratingRemindLater "));
	}

	[Fact]
	public void ASessionIsCountedAtEachLaunchAndAfterOverTenSecondsAway()
	{
		string printed = Fresh.Printed(() =>
		{
			Fresh.Game();
			Player.ApplicationPause(true);
			Player.Run(1f);
			Player.ApplicationPause(false);
			Player.ApplicationPause(true);
			// A 1 s pause adds no session, but an 11 s pause does, which makes two sessions in
			// this game.
			Player.Run(11f);
			Player.ApplicationPause(false);
			Player.Quit();
		});
		Assert.Equal(2, Count(printed, "SkynestAnalytics: SessionStarted "));
		Assert.Contains("SessionStarted [Session_ID, 2]", printed);
		// InventoryBalance goes out only with the first session.
		Assert.Equal(1, Count(printed, "SkynestAnalytics: InventoryBalance [Session_ID, 1]"));

		// The next launch goes on counting; the balance went out today already.
		printed = Fresh.Printed(() => Scenes.Start());
		Assert.Contains("SessionStarted [Session_ID, 3]", printed);
		Assert.DoesNotContain("InventoryBalance", printed);
	}
}
