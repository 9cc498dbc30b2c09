/*
 * Drives the in-game HUD while the controller reports the Ingame state. Each frame it refreshes
 * the current flight distance and a second text. On normal stages that text shows the crash count;
 * on challenge stages it shows the stage's all-time challenge distance. ShowMenu works out the
 * challenge flag for the current stage and sets the first texts and status frame, so it must run
 * before Update relies on that flag. A pending settings-update flag shows a one-time coin popup.
 */
using UnityEngine;

public class ScreenIngame : MenuBase 
{
	public TextMesh currentFlightDistanceText;
	public TextMesh currentFlightCrashesText;
	
	public GameObject rubberPlaneUI;
	
	public tk2dSpriteAnimator statusBox;
	
	/// <summary>
	/// Cached in ShowMenu from the current stage's level type, so Update does not query the stage
	/// info each frame.
	/// </summary>
	private bool challengeMode;
	
	
	public override void Awake()
	{
		
		ourState = UIController.MenuState.Ingame;

		base.Awake();
	}
	
	public override void Update()
	{
		base.Update();
		
		// The base update always runs, but the texts refresh only while this screen is the
		// controller's current state.
		if(Controller.GetCurrentState() == UIController.MenuState.Ingame)
		{
			//change the distanceText text of type text, and set it to Statistics.Instance().TotalDistance
		
			currentFlightDistanceText.text = Utils.DistanceFormat(Statistics.Instance().TotalDistance);
			if (challengeMode)
			{
				float distance = Statistics.Instance().GetStageRecord(StageManager.Instance.CurrentStage).challengeAlltimeDistance;
				
				// Once the flight passes the stored record, the status box switches to frame 2 and
				// the second text copies the live distance. For example, with a record of 120 and
				// a distance of 121, both texts show the formatted 121.
				if (Statistics.Instance().TotalDistance > distance)
				{
					// Set the current distance record
					if (statusBox.CurrentFrame != 2)
						statusBox.SetFrame(2);
						
					currentFlightCrashesText.text = currentFlightDistanceText.text;
				}
				else
				{
					currentFlightCrashesText.text = Utils.DistanceFormat(distance);
				}
			}
			else
			{
				currentFlightCrashesText.text = string.Format("{0}", Statistics.Instance().Crashes);
			}
			
			
			// The flag is cleared right after the popup is requested, so the message appears once
			// rather than every frame.
			if(Settings.Instance().SettingsUpdated)
			{
				Controller.ShowPopUpText(string.Format("THANK YOU FOR BEING AN AWESOME TESTPILOT, YOU GAIN {0} COINS, AWESOME!", Settings.Instance().AwardedCoinsWhenUpdating));
			
				Settings.Instance().SettingsUpdated = false;
			}
		}
		
	}
	
	public override void ShowMenu()
	{
		challengeMode = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType == StageType.Challenge;
		
		//change the distanceText text of type text, and set it to Statistics.Instance().TotalDistance
		
		currentFlightDistanceText.text = Utils.DistanceFormat(Statistics.Instance().TotalDistance);
		if (challengeMode)
		{
			int tries = Statistics.Instance().GetStageTries(StageManager.Instance.CurrentStage);
			currentFlightCrashesText.text = Utils.DistanceFormat(Statistics.Instance().GetStageRecord(StageManager.Instance.CurrentStage).challengeAlltimeDistance);
			statusBox.SetFrame(1);
		}
		else
		{
			currentFlightCrashesText.text = string.Format("{0}", Statistics.Instance().Crashes);
			
			// Set it to normal.
			statusBox.SetFrame(0);
		}
		
		base.ShowMenu();
		
		// Hides the shared button bar and clears the selection on the four named buttons.
		Buttons.Hide();
		Buttons.SetButtonSelected("settings", false);
		Buttons.SetButtonSelected("stats", false);
		Buttons.SetButtonSelected("load", false);
		Buttons.SetButtonSelected("store", false);
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		
		Buttons.Show();
	}
	
	public override bool OnItemDown(tk2dUIItem menuItem)
	{
		// Any press on an item of this screen sets the time scale to zero, which stops scaled time
		// and physics.
		Time.timeScale = 0;

		return true;
	}
	
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch(menuItem.name)
		{
		case "buttonPausing":
			Controller.PauseGame();
			return true;
		}
		
		return false;
	}
	
	public override bool OnItemUp(tk2dUIItem menuItem)
	{

		switch(menuItem.name)
		{
		case "buttonPausing":
			Controller.PauseGame();
			return true;
		}
		
		return false;
	}
}
