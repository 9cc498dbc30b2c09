/*
 * Handles the flight-instructor purchase popup. On show and hide it hides or shows the bottom
 * buttons when opened from gameplay, and disables or enables them otherwise. buttonBuyYes
 * activates the instructor through a bubbling signal.
 */
using UnityEngine;
using RENROREX.Signals;

public class ScreenFlightControl : MenuBase
{
	BubbleSignal _signal;

	public override void Awake ()
	{
		_signal = new BubbleSignal(transform);
		
		ourState = UIController.MenuState.FlightControl;
		
		base.Awake ();
	}

	public override void ShowMenu ()
	{		
		base.ShowMenu ();
		
		if (Controller.GetPreviousState() == UIController.MenuState.Ingame) {
		    Buttons.Hide();
		} else {
			Buttons.Disable();
	    }
	}
	
	public override void HideMenu ()
	{	
		base.HideMenu ();
		
		if (Controller.GetPreviousState() == UIController.MenuState.Ingame) {
		    Buttons.Show();
		} else {
			Buttons.Enable();
		}

	}

	public override bool OnItemRelease(tk2dUIItem menuItem)
	{
		return false;
	}

	public override bool OnItemDown(tk2dUIItem menuItem)
	{
		return false;
	}

	public override bool OnItemUp(tk2dUIItem menuItem)
	{
		return false;
	}

	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch(menuItem.name)
		{
		
		case "buttonBuyYes":

			// A positive coin balance dispatches the activation signal and closes the popup; zero
			// or fewer coins opens the in-game shop instead.
			if (PlayerData.Instance.CoinCount > 0)
		{
				_signal.Dispatch<FlightInstructorActivate>(new FlightInstructorActivate());
				Controller.ClosePopUp ();
			}
			else
				UIController.Instance.PushState(UIController.MenuState.PopupShopIngame);

			return true;
		case "buttonClose":
			Controller.ClosePopUp ();
			return true;
		}

		return false;
	}
}
