/*
 * Drives the menu controller through its screen stack: menus count as loaded only once every
 * listed screen scene has registered, pushes and switches show and hide screens, and the close
 * button returns to what lay below. Shown and Hidden check a screen's own object and its camera
 * together.
 */
using UnityEngine;
using Xunit;
using State = UIController.MenuState;

public class MenusTest
{
	static UIController UI { get { return UIController.Instance; } }

	static bool Shown(MenuBase screen)
	{
		return screen.gameObject.activeSelf && screen.Camera.activeSelf;
	}

	static bool Hidden(MenuBase screen)
	{
		return !screen.gameObject.activeSelf && !screen.Camera.activeSelf;
	}

	[Fact]
	public void MenusLoadOnlyOnceEveryScreenOfTheTableHasRegistered()
	{
		Fresh.World();
		Scenes.Register();
		// The quit warning scene gets an empty loader, so its screen never registers and the menus
		// stay unloaded while the intro keeps playing.
		Player.RegisterScene("ScreenQuitWarning", () => { });
		Player.LoadScene(Scenes.Intro);
		Player.Run(10f);
		Assert.Equal(27, UnityEngine.Object.FindObjectsOfType<MenuBase>().Length);
		Assert.False(UI.MenusLoaded);
		Assert.Null(StageManager.Instance.CurrentStage);
		Assert.NotNull(GameObject.Find("intro"));

		Scenes.Register();
		// Registering again and loading the real quit warning scene completes the set within one
		// frame.
		Application.LoadLevelAdditive("ScreenQuitWarning");
		Player.Frame();
		Assert.True(UI.MenusLoaded);
		Player.Run(5f);
		Assert.Equal(State.Ingame, UI.CurrentState);
	}

	[Fact]
	public void PushPopAndSwitchShowHideScreensAndKeepTheStack()
	{
		Fresh.Game();
		MenuBase ingame = Scenes.CurrentScreen();
		ScreenPause pause = UnityEngine.Object.FindObjectOfType<ScreenPause>();
		ScreenStageStart start = UnityEngine.Object.FindObjectOfType<ScreenStageStart>();
		ScreenSettings settings = UnityEngine.Object.FindObjectOfType<ScreenSettings>();

		UI.SwitchState(State.Pause);
		Assert.True(Shown(pause));
		Assert.True(Hidden(ingame));
		// Pushing with true keeps the pause screen shown beneath; the plain push of Settings hides
		// StageStart.
		UI.PushState(State.StageStart, true);
		Assert.True(Shown(start));
		Assert.True(Shown(pause));
		UI.PushState(State.Settings);
		Assert.True(Shown(settings));
		Assert.True(Hidden(start));

		UI.PopState();
		Assert.Equal(State.StageStart, UI.CurrentState);
		Assert.True(Hidden(settings));
		Assert.True(Shown(start));
		UI.PopState();
		Assert.Equal(State.Pause, UI.CurrentState);
		Assert.True(Hidden(start));

		UI.PushState(State.Settings);
		// Switching away from a pushed screen hides it too.
		UI.SwitchState(State.Stats);
		Assert.True(Hidden(settings));
	}

	[Fact]
	public void MenuCloseReturnsFromPopUpsAndFullScreens()
	{
		Fresh.Game();
		Scenes.Click("buttonPausing");
		Scenes.Click("buttonLevelStats");
		Assert.Equal(State.StageStart, UI.CurrentState);
		Scenes.Click("buttonMenuClose");
		Assert.Equal(State.Pause, UI.CurrentState);
		Scenes.Click("buttonSettings");
		Assert.Equal(State.Settings, UI.CurrentState);
		Scenes.Click("buttonMenuClose");
		Assert.Equal(State.Pause, UI.CurrentState);

		Scenes.Click("buttonPause");
		GameObject plane = GameObject.Find("Cplane");
		// Set at (10, 3) moving (5, -10), the plane hits the ground within half a second, which
		// brings up the crash screen.
		plane.transform.position = new Vector3(10f, 3f, -5f);
		plane.rigidbody2D.velocity = new Vector2(5f, -10f);
		Player.Run(0.5f);
		Assert.Equal(State.Crash, UI.CurrentState);
		Scenes.Click("buttonStats");
		Assert.Equal(State.Stats, UI.CurrentState);
		Scenes.Click("buttonMenuClose");
		Assert.Equal(State.Crash, UI.CurrentState);
	}
}
