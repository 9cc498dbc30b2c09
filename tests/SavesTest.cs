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
		Assert.Equal(7, HPlayerPrefs.GetInt("Text", 7));
		Assert.Equal(1.5f, HPlayerPrefs.GetFloat("Text", 1.5f));
		Assert.Equal(7, HPlayerPrefs.GetInt("Typed", 7));
		Assert.Equal("none", HPlayerPrefs.GetString("Missing", "none"));
	}

	[Fact]
	public void StoredValuesReadBackAfterARestart()
	{
		Fresh.World();
		HPlayerPrefs.SetInt("Coins", 12);
		HPlayerPrefs.SetFloat("Distance", 123.25f);
		HPlayerPrefs.SetString("LastStage", "Stage1");
		HPlayerPrefs.Save();

		Player.Reset();

		Assert.Equal(12, HPlayerPrefs.GetInt("Coins", 0));
		Assert.Equal(123.25f, HPlayerPrefs.GetFloat("Distance", 0f));
		Assert.Equal("Stage1", HPlayerPrefs.GetString("LastStage"));
		HPlayerPrefs.DeleteKey("Coins");
		Assert.False(HPlayerPrefs.HasKey("Coins"));
	}
}
