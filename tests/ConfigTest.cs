/*
 * Checks how GameConfig merges options: the game's own config over its defaults, and downloaded
 * files over both, key by key. Downloaded points the GAME_ASSETS_DIR environment variable at a
 * folder for one download into a separate GameConfig, then puts the variable back, so
 * GameConfig.Instance and later tests keep the game's options. The intro test sets the variable
 * for a whole game start instead, and afterwards clears the shared instance by reflection.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTest
{
	/// <summary>
	/// Runs a download of the config into its own options (not the game's) from a folder, or
	/// from none, and puts the folder variable back.
	/// </summary>
	static GameConfig Downloaded(string folder)
	{
		string before = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
		// A null folder removes the variable. The finally block restores the old value even when
		// an assertion inside fails.
		Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", folder);
		try
		{
			GameConfig config = new GameConfig();
			config.TryDownloadConfig();
			Assert.True(config.IsDownloading);
			// The download is still running right after TryDownloadConfig; Player.Run(0.1f) lets
			// it finish.
			Player.Run(0.1f);
			Assert.False(config.IsDownloading);
			return config;
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", before);
		}
	}

	[Fact]
	public void TheGameConfigWinsOverTheDefaultsKeyByKey()
	{
		Fresh.Game();
		GameConfig config = new GameConfig();

		Assert.Equal("1.0.0", config.GetOption("version", "none"));
		Assert.Equal(1, config.GetOption("config.startCoinCount", 0));
		// The same option is read as int and as float; the type of the default picks the type
		// returned.
		Assert.Equal(1f, config.GetOption("config.startCoinCount", 0f));
		Assert.Equal(80, config.GetOption("config.medalPercentages.medal2", 0));
		Assert.True(config.HasOption("rewards.achievements.LogIntoFacebook"));
		Assert.False(config.HasOption("rewards.achievements.Nothing"));
		Assert.False(config.HasOption("nothing.at.all"));
		// A missing key gives back the default passed in.
		Assert.Equal(7, config.GetOption("rewards.achievements.Nothing", 7));
		// The game's achievements take their rewards from it.
		foreach (RENROREX.Achievements.Achievement achievement in AchievementManager.Instance.Achievements.Values)
		{
			// LogIntoFacebook is rewarded 5, and every other achievement 1.
			Assert.Equal(achievement.Name == "LogIntoFacebook" ? 5 : 1, achievement.Reward);
		}
		// The single starting coin matches config.startCoinCount.
		Assert.Equal(1, PlayerData.Instance.CoinCount);
	}

	[Fact]
	public void ADownloadedConfigMergesOverTheOptionsKeyByKey()
	{
		Fresh.World();
		// A folder under GAME_DATA_DIR serves both of the files the download reads.
		string server = Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "server");
		Directory.CreateDirectory(server);
		File.WriteAllText(Path.Combine(server, "gameconfig.json"), "{ \"version\": \"2.0.0\", \"rewards\": { \"achievements\": { \"Fly\": 3 } } }");
		File.WriteAllText(Path.Combine(server, "products.json"), "{ \"products\": { \"coins\": 100 }, \"config\": { \"starValueInCoins\": { \"ios\": 2 } } }");

		GameConfig config = Downloaded(server);

		Assert.Equal("2.0.0", config.GetOption("version", "none"));
		// Keys in a file replace or add values, and keys it lacks keep theirs: Fly becomes 3 while
		// LogIntoFacebook stays 5. products.json is merged the same way.
		Assert.Equal(3, config.GetOption("rewards.achievements.Fly", 0));
		Assert.Equal(5, config.GetOption("rewards.achievements.LogIntoFacebook", 0));
		Assert.Equal(1, config.GetOption("rewards.defaults.achievement", 0));
		Assert.Equal(100, config.GetOption("products.coins", 0));
		Assert.Equal(2, config.GetOption("config.starValueInCoins.ios", 0));
		// The shared instance still has the game's version.
		Assert.Equal("1.0.0", GameConfig.Instance.GetOption("version", "none"));
	}

	[Fact]
	public void TheIntroDownloadsTheConfigBeforeTheGameStarts()
	{
		string server = Directory.CreateTempSubdirectory("game-assets-").FullName;
		// A new temporary folder whose config raises the start coins to 50.
		File.WriteAllText(Path.Combine(server, "gameconfig.json"), "{\"version\":\"2.0.0\",\"config\":{\"startCoinCount\":50}}");
		File.WriteAllText(Path.Combine(server, "products.json"), "{}");
		Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", server);
		try
		{
			Fresh.Game();
			// The downloaded value is already in force when the coin count is first read.
			Assert.Equal(50, PlayerData.Instance.CoinCount);
			Scenes.Click("buttonPausing");
			Scenes.Click("buttonSettings");
			Assert.Contains("versionText: 2.0.0", Scenes.Show());
		}
		finally
		{
			// The downloaded options would stay for the tests after this one.
			Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", null);
			// Sets the private static _instance field to null through reflection, so the next
			// GameConfig.Instance is created again.
			typeof(RENROREX.Singleton<GameConfig>).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}
	}

	[Fact]
	public void WithNoFilesToDownloadTheOptionsStay()
	{
		Fresh.World();

		// With the variable removed there is nothing to download.
		GameConfig config = Downloaded(null);

		Assert.Equal("1.0.0", config.GetOption("version", "none"));
		Assert.Equal(5, config.GetOption("rewards.achievements.LogIntoFacebook", 0));
	}
}
