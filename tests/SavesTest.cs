/*
 * Checks how saved values are read back: HPlayerPrefs falls back to the caller's default, a
 * matching settings version keeps the save, another version wipes it, and a version 3 save is
 * converted once into coins.
 */
using UnityEngine;
using Xunit;

public class SavesTest
{
	[Fact]
	public void MissingOrUnparsableValuesGiveTheDefault()
	{
		Fresh.World();
		PlayerPrefs.SetString("Text", "not a number");
		PlayerPrefs.SetInt("Typed", 5);

		Assert.Equal(7, HPlayerPrefs.GetInt("Missing", 7));
		// Text that is not a number gives the default for both int and float, and a value written
		// by PlayerPrefs.SetInt is not seen by HPlayerPrefs.GetInt either.
		Assert.Equal(7, HPlayerPrefs.GetInt("Text", 7));
		Assert.Equal(1.5f, HPlayerPrefs.GetFloat("Text", 1.5f));
		Assert.Equal(7, HPlayerPrefs.GetInt("Typed", 7));
		Assert.Equal("none", HPlayerPrefs.GetString("Missing", "none"));
	}

	[Fact]
	public void SettingsStampAFreshFileKeepTheCurrentVersionAndWipeAnOldOne()
	{
		Fresh.Game();
		Player.Reset();
		Assert.Equal(Settings.SETTINGS_VERSION, PlayerPrefs.GetInt("SETTINGS_VERSION"));
		HPlayerPrefs.SetInt("SettingSfxEnabled", 0);
		HPlayerPrefs.SetInt("PlayerDataCoinCount", 40);
		HPlayerPrefs.Save();

		Scenes.Start();
		Assert.False(Settings.Instance().SfxEnabled);
		Assert.True(Settings.Instance().MusicEnabled);
		Assert.Equal(40, PlayerData.Instance.CoinCount);

		Player.Reset();
		// A stored version 5, unlike the current one, wipes the save: sound is back on, coins are
		// back to 1, and the current version is stamped again.
		PlayerPrefs.SetInt("SETTINGS_VERSION", 5);
		PlayerPrefs.Save();
		Scenes.Start();
		Assert.True(Settings.Instance().SfxEnabled);
		Assert.Equal(1, PlayerData.Instance.CoinCount);
		Assert.Equal(Settings.SETTINGS_VERSION, PlayerPrefs.GetInt("SETTINGS_VERSION"));
	}

	[Fact]
	public void ASoftLaunchSaveIsUpgradedWithItsCoinsAndThanksThePlayerOnce()
	{
		Fresh.World();
		PlayerPrefs.SetInt("SETTINGS_VERSION", 3);
		PlayerPrefs.SetInt("PlayerDataCoinCount", 40);
		PlayerPrefs.SetInt("Stage1CheckpointsOpened", 2);
		PlayerPrefs.SetInt("Stage42CheckpointsOpened", 1);
		PlayerPrefs.SetInt("SettingMusicEnabled", 0);
		PlayerPrefs.SetString("LastStage", "Stage2");
		PlayerPrefs.Save();

		Scenes.Start();
		Player.Run(0.1f);
		Assert.Equal(UIController.MenuState.PopUp, UIController.Instance.CurrentState);
		// 40 coins plus 2 and 1 opened checkpoints make 43; music stays off, while the saved last
		// stage gives way to Stage1.
		Assert.Contains("YOU GAIN 43 COINS", GameObject.Find("ScreenPopUp/description").GetComponent<TextMesh>().text.Replace("\n", " "));
		Assert.Equal(43, PlayerData.Instance.CoinCount);
		Assert.False(Settings.Instance().MusicEnabled);
		Assert.Equal("Stage1", StageManager.Instance.CurrentStage);

		// The second start shows no pop-up and adds no coins.
		Scenes.Start();
		Player.Run(0.1f);
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		Assert.Equal(43, PlayerData.Instance.CoinCount);
		Assert.False(Settings.Instance().MusicEnabled);
	}
}
