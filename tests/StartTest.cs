/*
 * Starts a new game and checks it ends up in play on Stage1 with the menus loaded, the intro gone
 * and a flight distance of zero.
 */
using UnityEngine;
using Xunit;

public class StartTest
{
	[Fact]
	public void ANewPlayerIsFlyingTheFirstStageAfterTheIntroAndTheLoadingScreen()
	{
		Fresh.Game();

		Assert.True(UIController.Instance.MenusLoaded);
		Assert.Equal(UIController.MenuState.Ingame, UIController.Instance.CurrentState);
		Assert.Equal("Stage1", StageManager.Instance.CurrentStage);
		Assert.Null(GameObject.Find("intro"));
		Assert.Equal("0", GameObject.Find("currentFlightDistanceText").GetComponent<TextMesh>().text);
	}
}
