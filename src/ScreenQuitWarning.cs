/*
 * Asks for confirmation before quitting: yes ends the application, and no pops back to the
 * previous state.
 */
using UnityEngine;

public class ScreenQuitWarning : MenuBase
{
	public override void Awake()
	{
	    ourState = UIController.MenuState.QuitWarning;
		base.Awake();
	}
	
	public override void ShowMenu()
	{
		// Hides the advertisement before the warning appears.
		RENROREX.Singleton<Advertisement>.Instance.Hide();
		base.ShowMenu();
		Buttons.Hide();
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		Buttons.Show();
	}
	
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch (menuItem.name)
		{
			case "buttonResetYes":
				Utils.DebugLog("Quit game");
                Application.Quit();
				break;
			case "buttonResetNo":
			    Controller.PopState();
				break;
		}
		// Returns false even for the two buttons it handles.
		return false;
	}

	public override bool OnItemRelease(tk2dUIItem menuItem)
	{
		return false;
	}
}
