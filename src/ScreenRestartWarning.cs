/// <summary>
/// Asks before the stage is restarted from its start: yes restarts, no goes back to the screen it
/// came from, as the back key does.
/// </summary>
public class ScreenRestartWarning : MenuBase
{
	public override void Awake()
	{
		ourState = UIController.MenuState.RestartWarning;
		base.Awake();
	}

	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch (menuItem.name)
		{
			case "buttonResetYes":
				Controller.RestartStage();
				return true;
			case "buttonResetNo":
				Controller.SwitchState(Controller.GetPreviousState());
				return true;
		}
		return false;
	}
}
