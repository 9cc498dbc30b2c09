/*
 * Checks the stats screen, achievements, player sign-in, leaderboards and the social buttons when
 * nobody is signed in. Most tests begin with Returning, which writes saved values before
 * Scenes.Start, so the screens show numbers the test chose; others start from Fresh.Game or
 * Fresh.World. Assertions read UIController state, TextMesh texts, AchievementManager entries and
 * saved HPlayerPrefs keys. The leaderboard test steps time with Player.Run to watch its cache
 * expire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RENROREX.Achievements;
using UnityEngine;
using Xunit;

public class StatsTest
{
	[Fact]
	public void TheStatsScreenShowsTheTotalsStarsAndEveryAchievementAndClosesToTheMainMenu()
	{
		// The only stage record, 150 m on Stage1 with no crashes, is the source of the three stars
		// expected below; 1234 m all-time feeds both the distance text and the distance
		// achievement's progress of 1234/10000.
		Returning(new Dictionary<string, float> { { "AlltimeDistance", 1234f }, { "AlltimeCrashes", 7f }, { "Stage_Stage1Distance", 150f }, { "Stage_Stage1Crashes", 0f } });
		Scenes.Click("buttonPausing");

		Assert.True(Scenes.Click("buttonStats"));
		Assert.Equal(UIController.MenuState.Stats, UIController.Instance.CurrentState);
		// Empty texts are dropped so that Assert.Single checks each shown line appears exactly
		// once.
		List<string> texts = Scenes.CurrentScreen().GetComponentsInChildren<TextMesh>().Select(t => t.text).Where(t => t.Length > 0).ToList();
		Assert.Single(texts, "Distance flown: 1234 m");
		Assert.Single(texts, "Crashes: 7");
		Assert.Single(texts, "Stars collected: 3");
		Assert.Single(texts, "Social");
		AchievementItem[] items = Scenes.CurrentScreen().GetComponentsInChildren<AchievementItem>();
		Assert.Equal(22, items.Length);
		Assert.Equal(8, items.Count(i => i.groupStatus != null));
		Assert.Equal("1234/10000", Row("Fly2000meters").progress.text);
		Assert.Equal("3/35", Row("Collect20Stars").progress.text);
		Assert.Equal("1", Row("Crash1000times").reward.text);
		Assert.Equal("5", Row("LogIntoFacebook").reward.text);

		Assert.True(Scenes.Click("buttonClose"));
		Assert.Equal(UIController.MenuState.Mainmenu, UIController.Instance.CurrentState);
	}

	[Fact]
	public void AnAchievementCompletesOnceWithTrophyAndBadgeAndItsRewardIsCollectedFromTheStatsScreen()
	{
		// 3599 s of flight time is one second short of an hour, so a second or so of touching
		// reaches it.
		Returning(new Dictionary<string, float> { { "AlltimeFlightTime", 3599f } });
		Achievement hour = AchievementManager.Instance.Achievements["Play1Hour"];
		Scenes.Touch(true);
		for (int i = 0; i < 120 && !hour.Achieved; i++)
		{
			Player.Frame();
		}

		Assert.True(hour.Achieved);
		Assert.Contains("  AchievementNotification: playing\n", Scenes.Show());
		Assert.True(GameObject.Find("AchievementNotification").audio.isPlaying);
		Assert.Equal(1, HPlayerPrefs.GetInt("ArchieventsPlay1HourAchieved", 0));
		Player.Run(1);
		Scenes.Touch(false);
		Scenes.Click("buttonPausing");
		// The unclaimed reward puts a badge on the stats button in the pause menu; claiming it
		// below removes the badge.
		Assert.Contains("  badges: buttonStats\n", Scenes.Show());
		Scenes.Click("buttonStats");
		int coins = PlayerData.Instance.CoinCount;

		// The first click credits one coin and saves RewardCollected; the second finds the reward
		// collected and leaves the count at coins + 1.
		Assert.True(Scenes.Click("AchievementItem(Clone) Play1Hour"));
		Assert.Equal(coins + 1, PlayerData.Instance.CoinCount);
		Assert.DoesNotContain("badges:", Scenes.Show());
		Assert.Equal(1, HPlayerPrefs.GetInt("ArchieventsPlay1HourRewardCollected", 0));
		Assert.True(Scenes.Click("AchievementItem(Clone) Play1Hour"));
		Assert.Equal(coins + 1, PlayerData.Instance.CoinCount);
	}

	[Fact]
	public void AnotherPlayerSigningInOnTheDeviceStartsWithoutTheFirstOnesAchievements()
	{
		Returning(new Dictionary<string, float> { { "AlltimeFlightTime", 3599f } });
		// SignIn sends a signal as the game service would; the first id earns Play1Hour after two
		// seconds of touching.
		SignIn("first");
		Scenes.Touch(true);
		Player.Run(2);
		Assert.True(AchievementManager.Instance.Achievements["Play1Hour"].Achieved);

		// A different id must clear the achievement both in memory and in the saved key.
		SignIn("second");
		Assert.False(AchievementManager.Instance.Achievements["Play1Hour"].Achieved);
		Assert.Equal(0, HPlayerPrefs.GetInt("ArchieventsPlay1HourAchieved", 0));
	}

	[Fact]
	public void LeaderboardsOpenFromTheStageEndAndTheMapAndTheServerRanksTheFinishedStage()
	{
		Fresh.Game();
		Scenes.Touch(true);
		Player.Run(1);
		Scenes.Touch(false);
		Fresh.Drop(118f, 3f, 6f);
		Assert.Equal(UIController.MenuState.StageEnd, UIController.Instance.CurrentState);

		Assert.True(Scenes.Click("buttonLeaderboards"));
		ScreenLeaderboards boards = (ScreenLeaderboards)Scenes.CurrentScreen();
		Assert.Equal("Stage1", boards.CurrentStage);
		Assert.True(boards.noFacebookProfile.activeSelf);
		Assert.True(Scenes.Click("box_alphabg"));
		Assert.Equal(UIController.MenuState.StageEnd, UIController.Instance.CurrentState);
		bool fetching;
		// The first request finds nothing kept and starts a fetch; two frames later, the friends
		// board holds only the player's own entry, ranked 1.
		Assert.Null(Leaderboards.Instance.GetScores("Stage1", Leaderboards.BoardType.Friends, out fetching));
		Player.Frame();
		Player.Frame();
		Leaderboards.LeaderboardScore own = Leaderboards.Instance.GetScores("Stage1", Leaderboards.BoardType.Friends, out fetching).Single();
		Assert.Equal(new Leaderboards.LeaderboardScore(own.Score, "You", 1, true), own);
		// The submitted score lies between 1 and the stage record, with 0.01 of slack above the
		// record.
		Assert.InRange(own.Score, 1f, Statistics.Instance().GetStageRecord("Stage1").distance + 0.01f);

		Scenes.Click("buttonNextLevel");
		Player.Run(1);
		// Going offline before opening the map's board turns on its no-network panel, and after
		// three more seconds no avatar objects remain.
		Player.Reachability = NetworkReachability.NotReachable;
		Assert.True(Scenes.Click("buttonAvatar"));
		Assert.Equal("WorldMap", boards.CurrentStage);
		Assert.True(boards.noNetworkConnection.activeSelf);
		Assert.True(Scenes.Click("box_alphabg"));
		Assert.Equal(UIController.MenuState.WorldMap, UIController.Instance.CurrentState);
		Player.Run(3);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<SocialAvatar>());
	}

	[Fact]
	public void NobodySignsInSoTheScreensStayDisconnectedAndInvitesAndPostsFail()
	{
		// Fresh.Printed gathers what the game prints during the run, so the last assert can check
		// that no failed sign-in, invite or post logged an error.
		string output = Fresh.Printed(() =>
		{
			Fresh.Game();
			Scenes.Click("buttonPausing");
			Scenes.Click("buttonSettings");
			Assert.True(Scenes.Click("buttonConnectFacebook"));
			Assert.True(Scenes.Click("buttonConnectGoogle"));
			Player.Run(1);
			// Both connect buttons stay shown and neither disconnect button appears, because no
			// sign-in succeeds.
			Assert.Equal(new[] { "buttonConnectFacebook", "buttonConnectGoogle" }, Shown("buttonConnectFacebook", "buttonDisconnectFacebook", "buttonConnectGoogle", "buttonDisconnectGoogle"));

			Scenes.Click("buttonLoad");
			Assert.True(Scenes.Click("buttonInviteFB"));
			Player.Frame();
			Assert.Equal(UIController.MenuState.PopUp, UIController.Instance.CurrentState);
			Assert.Equal("Sending the invitation failed. Please try again later.", ((ScreenPopUp)Scenes.CurrentScreen()).description.text.Replace("\n", " "));
			Scenes.Click("buttonClose");
			Scenes.Click("buttonAvatar");
			Assert.True(Scenes.Click("buttonConnectFB"));
			Player.Run(1);
			Assert.True(((ScreenLeaderboards)Scenes.CurrentScreen()).noFacebookProfile.activeSelf);

			Scenes.Click("box_alphabg");
			Scenes.Click("buttonStats");
			Assert.True(Scenes.Click("buttonGCPlay"));
			Assert.True(Scenes.Click("buttonHighscoresGCPlay"));
			Assert.Equal(UIController.MenuState.Stats, UIController.Instance.CurrentState);
			Assert.False(Social.localUser.authenticated);
		});
		Assert.DoesNotContain("Error:", output);
	}

	[Fact]
	public void SavedAchievementsLoadWithoutNotifyingAgainAndTheTrophyIsSilentWithSoundOff()
	{
		// Fly2000meters is saved as achieved and collected, and the distance is past its target;
		// SettingSfxEnabled 0 is why the trophy animates without audio.
		Returning(new Dictionary<string, float> { { "ArchieventsFly2000metersAchieved", 1f }, { "ArchieventsFly2000metersRewardCollected", 1f }, { "AlltimeDistance", 10001f }, { "AlltimeFlightTime", 3599f }, { "SettingSfxEnabled", 0f } });
		Achievement distance = AchievementManager.Instance.Achievements["Fly2000meters"];
		Assert.True(distance.Achieved && distance.RewardCollected);
		Assert.False(NotifyManager.Instance().ShowNotification(Notify.NotifyType.MenuAchievementReady));

		Scenes.Touch(true);
		Player.Run(2);
		Assert.True(AchievementManager.Instance.Achievements["Play1Hour"].Achieved);
		Assert.NotNull(GameObject.Find("trophy").GetComponent<tk2dUISpriteAnimator>().CurrentClip);
		Assert.False(GameObject.Find("AchievementNotification").audio.isPlaying);
	}

	[Fact]
	public void AFetchedBoardIsKeptForAMinuteOrUntilTheFriendsChangeAndAFailedFetchKeepsNothing()
	{
		Fresh.World();
		Leaderboards boards = new GameObject("ROOT").AddComponent<Leaderboards>();
		// A score is submitted before going offline, so the fetches below have something to return
		// once the network is back.
		SkynestLeaderboard.SubmitScore(new SkynestGameScore(SocialLeaderboard.MAP_LEADERBOARD_NAME) { Points = 3 }, () => { }, e => { });
		Player.Reachability = NetworkReachability.NotReachable;
		bool fetching;
		Assert.Null(boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching));
		Player.Run(0.1f);
		// An offline fetch ends with no fetch running and no scores kept, so the next online
		// request starts over.
		Assert.False(boards.CurrentlyFetching || boards.IsScoresAvailable("WorldMap", Leaderboards.BoardType.Friends));

		Player.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// No service serves the local board: its request is dropped and the next one goes on.
		Assert.Null(boards.GetScores("WorldMap", Leaderboards.BoardType.Local, out fetching));
		Assert.Null(boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching));
		Assert.True(fetching);
		Player.Run(0.1f);
		Assert.Equal(new Leaderboards.LeaderboardScore(3f, "You", 1, true), boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching).Single());
		// The board was fetched 0.1 s earlier, so at 59.1 s it is still kept; one more second
		// takes it past the minute, when GetScores returns null and fetches again.
		Player.Run(59f);
		Assert.NotNull(boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching));
		Player.Run(1f);
		Assert.Null(boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching));

		Player.Run(0.1f);
		SkynestLeaderboard.SubmitScore(new SkynestGameScore(SocialLeaderboard.MAP_LEADERBOARD_NAME) { Points = 5 }, () => { }, e => { });
		((Action)typeof(MilenorFriendsStore).GetField("Refreshed", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))();
		Assert.Null(boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching));
		Player.Run(0.1f);
		Assert.Equal(5f, boards.GetScores("WorldMap", Leaderboards.BoardType.Friends, out fetching).Single().Score);
		// Every challenge has its board on both services.
		Assert.NotEqual("Challenge03", boards.GetChallengeLeaderBoard("Challenge03"));
	}

	// A player who has played before: saved settings of this version and the given values (saved
	// numbers are texts, so whole ones read as ints too).
	static void Returning(Dictionary<string, float> saved)
	{
		Fresh.World();
		// SETTINGS_VERSION goes through plain PlayerPrefs, unlike the values below, which go
		// through HPlayerPrefs and are saved before the scene starts.
		PlayerPrefs.SetInt("SETTINGS_VERSION", 8);
		foreach (KeyValuePair<string, float> value in saved)
		{
			HPlayerPrefs.SetFloat(value.Key, value.Value);
		}
		HPlayerPrefs.Save();
		Scenes.Start();
	}

	// What the platform's game service tells the game when a player signs in.
	static void SignIn(string id)
	{
		new RENROREX.Signals.BubbleSignal(PlayService.Instance.transform).Dispatch(new GameCenterLoggedIn(id));
	}

	static AchievementItem Row(string name)
	{
		// Single throws unless exactly one row has the ID, so a missing or doubled achievement
		// fails the test.
		return Scenes.CurrentScreen().GetComponentsInChildren<AchievementItem>().Single(i => i.AchievementID() == name);
	}

	static string[] Shown(params string[] names)
	{
		// A name counts only when its object is found and active in the hierarchy, and the result
		// keeps the order in which the names were given.
		return names.Where(n => GameObject.Find(n) != null && GameObject.Find(n).activeInHierarchy).ToArray();
	}
}
