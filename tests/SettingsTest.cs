/*
 * Walks the settings screen opened from pause: the version and language shown, the music and sound
 * toggles, the language choice, localized pop-ups, legal links, credits and the progress reset.
 * Restarting with Scenes.Start shows which choices survive in the save.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTest
{
	static ScreenSettings OpenSettings()
	{
		Assert.True(Scenes.Click("buttonPausing"));
		Assert.True(Scenes.Click("buttonSettings"));
		// Both clicks are asserted, so the cast is only reached once the settings screen came up.
		return (ScreenSettings)Scenes.CurrentScreen();
	}

	static UIController.MenuState State
	{
		get { return UIController.Instance.CurrentState; }
	}

	[Fact]
	public void TheSettingsShowTheVersionAndToggleMusicAndSoundForGood()
	{
		Fresh.Game();
		Assert.True(BackgroundMusic.Instance.bgMusicSource.isPlaying);
		ScreenSettings settings = OpenSettings();
		Assert.Equal("1.0.0", settings.versionText.text);
		Assert.Equal(0, settings.musicButton.CurrentFrame);
		Assert.Same(Localizer.Instance.localeFlags["en"], settings.languageSprite.sprite);

		Assert.True(Scenes.Click("buttonMusic"));
		Assert.True(Scenes.Click("buttonSfx"));
		// Both toggles turn off, and the interface sound volume drops to 0.
		Assert.Contains("  music: off, sound: off\n", Scenes.Show());
		Assert.Equal(0f, UIController.Instance.GetComponent<tk2dUIAudioManager>().audio.volume);

		// After a restart the music stays silent, sound stays at volume 0, and the music button
		// shows frame 2 instead of 0.
		Scenes.Start();
		Assert.False(BackgroundMusic.Instance.bgMusicSource.isPlaying);
		Assert.Equal(0f, UIController.Instance.GetComponent<tk2dUIAudioManager>().audio.volume);
		Assert.Equal(2, OpenSettings().musicButton.CurrentFrame);
	}

	[Fact]
	public void SavingWithMusicOffStopsItAndWithMusicOnPlaysItAgain()
	{
		Fresh.Game();
		// Save itself stops or starts the background music to match MusicEnabled.
		Settings.Instance().MusicEnabled = false;
		Settings.Instance().Save();
		Assert.False(BackgroundMusic.Instance.bgMusicSource.isPlaying);

		Settings.Instance().MusicEnabled = true;
		Settings.Instance().Save();
		Assert.True(BackgroundMusic.Instance.bgMusicSource.isPlaying);
	}

	[Fact]
	public void AChosenLanguageIsKeptAndItsTextsShownAfterARestart()
	{
		Fresh.Game();
		OpenSettings();
		Assert.True(Scenes.Click("buttonLang"));
		Assert.Equal(UIController.MenuState.PopUpLanguage, State);
		Assert.NotNull(GameObject.Find("ScreenPopUpLanguage/en"));
		// Picking a flag returns to Settings showing it; after the restart the stage texts come in
		// the chosen language.
		Assert.True(Scenes.Click("fi"));
		Assert.Equal(UIController.MenuState.Settings, State);
		Assert.Same(Localizer.Instance.localeFlags["fi"], ((ScreenSettings)Scenes.CurrentScreen()).languageSprite.sprite);

		Scenes.Start();
		Scenes.Click("buttonPausing");
		Assert.True(Scenes.Click("buttonLevelStats"));
		Assert.Contains("textStar1: Läpäise vaihe", Scenes.Show());
	}

	[Fact]
	public void APopUpShowsItsTextWithArgumentsInTheLocaleElseInEnglish()
	{
		Fresh.Game();
		TextMesh description = GameObject.Find("ScreenPopUp/description").GetComponent<TextMesh>();
		UIController.Instance.ShowPopUp("STR_SRC9", 12);
		// The argument 12 is put into the text; under the Finnish locale the second key still
		// comes out in English, as the test expects.
		Assert.Equal("Distance flown: 12 m", description.text);
		Assert.True(Scenes.Click("buttonClose"));

		Localizer.Instance.SetLocale("fi");
		UIController.Instance.ShowPopUp("STR_SRC9", 12);
		Assert.Equal("Lennetty matka: 12 m", description.text);
		UIController.Instance.ShowPopUp("STR_SRC34", 2);
		Assert.Equal("Fly 2 h in total", description.text);
	}

	[Fact]
	public void TheLegalLinksAreReportedBeforeTheyOpen()
	{
		Fresh.Game();
		OpenSettings();
		string text = Fresh.Printed(() =>
		{
			Assert.True(Scenes.Click("textEula"));
			Assert.True(Scenes.Click("textPrivacy"));
			Assert.True(Scenes.Click("textOss"));
		});

		foreach (string page in new string[] { "eula", "privacy", "oss" })
		{
			string url = "http://www.cytavik.com/" + page;
			// Each page's bracketed report must be printed, and before its open line; if either is
			// missing, IndexOf gives -1 and the check fails.
			int reported = text.IndexOf("[URL, " + url + "]");
			Assert.True(reported >= 0 && reported < text.IndexOf("OpenURL: " + url), page);
		}
	}

	[Fact]
	public void TheCreditsScrollInRealTimeAndGiveTheMusicBack()
	{
		Fresh.Game();
		AudioClip stageMusic = BackgroundMusic.Instance.BgMusicClip;
		Assert.NotNull(stageMusic);
		OpenSettings();
		Assert.True(Scenes.Click("buttonCredits"));
		ScreenCredits credits = (ScreenCredits)Scenes.CurrentScreen();
		Assert.Contains("Version 1.0.0", credits.creditsTextShadow.text);
		Assert.Equal("Credits", BackgroundMusic.Instance.BgMusicClip.name);
		Assert.True(BackgroundMusic.Instance.bgMusicSource.isPlaying);

		Player.Run(1f);
		// The position is read after a first second, so the next move covers one full second: 340
		// * 0.02 = 6.8 units, to 2 decimals, while time scale stays 0.
		float y = credits.creditsTextParent.transform.localPosition.y;
		Player.Run(1f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(340f * 0.02f, credits.creditsTextParent.transform.localPosition.y - y, 2);

		// Closing returns to Settings and puts the stage music clip back.
		Assert.True(Scenes.Click("buttonClose"));
		Assert.Equal(UIController.MenuState.Settings, State);
		Assert.Same(stageMusic, BackgroundMusic.Instance.BgMusicClip);
	}

	[Fact]
	public void AResetWipesTheProgressButTheNextStageAndLaunchGoOn()
	{
		Fresh.World();
		// The current version stops startup from wiping these values, so only the reset can clear
		// them.
		PlayerPrefs.SetInt("SETTINGS_VERSION", Settings.SETTINGS_VERSION);
		HPlayerPrefs.SetInt("PlayerDataCoinCount", 40);
		HPlayerPrefs.SetInt("PlayerDataPowerUpCoun", 5);
		HPlayerPrefs.SetInt("StageUnlock_Stage3", (int)Hangar.State.Unlocked);
		HPlayerPrefs.SetInt("Stage_Stage2CheckpointsOpened", 2);
		HPlayerPrefs.Save();
		Scenes.Start();
		OpenSettings();

		Assert.True(Scenes.Click("buttonReset"));
		// The reset locks Stage3 again and zeroes the opened checkpoints.
		Assert.Equal(Hangar.State.Locked, StageManager.Instance.GetStageHangar("Stage3").LevelState);
		Assert.Equal(0, Statistics.Instance().CheckpointsOpened);
		Assert.True(Scenes.Click("buttonMenuClose"));
		Assert.True(Scenes.Click("buttonRestart"));
		Assert.True(Scenes.Click("buttonResetYes"));
		Assert.Equal(UIController.MenuState.Ingame, State);

		// Progress made after the reset: the first stage finished.
		GameObject.Find("Cplane").transform.position = new Vector3(120f, 2.5f, -5f);
		// Placed at x 120, the plane reaches the end of the first stage within 3 seconds.
		Player.Run(3f);
		Assert.Equal(UIController.MenuState.StageEnd, State);

		Scenes.Start();
		// The finished stage unlocks Stage2 and the launch opens on the world map, while coins
		// stay at 1 and bolts at 0.
		Assert.Equal(UIController.MenuState.WorldMap, State);
		Assert.Equal(Hangar.State.Unlocked, StageManager.Instance.GetStageHangar("Stage2").LevelState);
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.Equal(0, PlayerData.Instance.PowerUpCount);
	}
}
