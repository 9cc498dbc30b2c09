/*
 * Popup shown when no retries are left. When the player has coins, buying dispatches
 * RetriesBought, adds a try for the selected stage and closes; with no coins it pushes the in-game
 * shop instead. Okay returns to the world map, and other items close the popup.
 */
using UnityEngine;
using RENROREX.Signals;

public class ScreenNoMoreRetries : MenuBase
{
	public TextMesh description;
	public GameObject okayButton;
	private BubbleSignal _signal;
	public TextMeshParameters descriptionParams;
	
	public override void Awake()
	{
		this._signal = new BubbleSignal(this.transform);
		
		ourState = UIController.MenuState.NoMoreRetries;
		
		descriptionParams = new TextMeshParameters(description);
		
		base.Awake();
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		
		// Coming from the challenge start screen leaves only buy and close, so the world-map exit
		// is hidden.
		if (Controller.GetPreviousState() == UIController.MenuState.StageStartChallenge)
		{
			okayButton.SetActive(false);
		}
		else
		{
			okayButton.SetActive(true);
		}
		
		Localizer.ResolveDynamicToTextMesh(description, descriptionParams, "STR_SRC8");
		
        // The localized text is passed through ResolveTextSize with 28, the same value the generic
        // popup uses.
        description.text = Utils.ResolveTextSize(description.text, 28);
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		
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
			{
				
				// Buying needs at least one coin, but the coin count is not changed here.
				if (PlayerData.Instance.CoinCount > 0)
				{
					this._signal.Dispatch(new RetriesBought());
					Statistics.Instance().AddStageTries(StageManager.Instance.SelectedStage);
					Controller.ClosePopUp();
				}
				else
				{
					//show popup that player cannot buy because they have no coins and have to buy them				
					Controller.PushState(UIController.MenuState.PopupShopIngame, true);
				}
				
			}
			return true;
			case "buttonOkay":
			{
				this._signal.Dispatch(new StageFinishedToMenu());
				Controller.ClosePopUp();
				Controller.PushState(UIController.MenuState.WorldMap);
			}
			return true;
			case "buttonClose":
			{
				Controller.ClosePopUp();
			}
			return true;
		}
		
		Controller.ClosePopUp();
		
		return true;
	}
}
