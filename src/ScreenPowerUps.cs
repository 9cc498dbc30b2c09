/*
 * Runs the pause-time power-ups screen. Activate buttons upgrade a power-up through a
 * PowerUpUpgraded signal when PlayerData.Instance.PowerUpCount is above zero, and otherwise push
 * the in-game shop popup. ShowMenu disables the shared Buttons bar, and HideMenu enables it again.
 * ShowMenu also opens the help popup once, when the PowerUpsEnabled pref is 1.
 */
using UnityEngine;
using RENROREX.Signals;

public class ScreenPowerUps : MenuBase
{
    private BubbleSignal _signal;

	public override void Awake()
	{
        _signal = new BubbleSignal(transform);

	    ourState = UIController.MenuState.PowerUps;
		base.Awake();
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		Buttons.Disable();

        // The pref acts as a one-shot flag: value 1 opens help and is saved as 2, so values 0 and
        // 2 both skip help on later openings.
        if (HPlayerPrefs.GetInt("PowerUpsEnabled", 0) == 1)
        {
            HPlayerPrefs.SetInt("PowerUpsEnabled", 2);
            HPlayerPrefs.Save();
            OpenHelp();
        }
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		Buttons.Enable();
		// Keeps this object active after base.HideMenu has run.
		gameObject.SetActive(true);
	}

    private void MenuItemClick(tk2dUIItem menuItem, PowerUpType t)
    {
        PowerUp p = PowerUpManager.Instance.GetPowerUp(t);
         
        // play the upgrade sound, pitched by the power-up level
        if (p != null && Settings.Instance() != null && Settings.Instance().SfxEnabled)
        {
            // Pitch rises by 0.2 per level; for example, level 3 gives 1.0 + 0.6 = 1.6.
            menuItem.audio.pitch = 1.0f + (p.Level*0.2f);
            menuItem.audio.Play();
        }
        
        // Dispatched even when GetPowerUp returns null or sound is off.
        this._signal.Dispatch(new PowerUpUpgraded(t));
    }

    private void OpenHelp()
    {
        Controller.ShowPopUp("STR_SRC63", new object[0]);   
    }

	public override bool OnItemClicked(tk2dUIItem menuItem)
    {
        // if locked
        tk2dSpriteAnimator animator = menuItem.GetComponent<tk2dSpriteAnimator>();
        // Frame 2 is the locked look, and a tap on such an item is left unhandled.
        if (animator != null && animator.CurrentFrame == 2)
        {
            return false;
        }

	    switch (menuItem.name)
        {
    	    case "buttonHelp":
                OpenHelp();
	            return true;
            case "buttonPause":
                // The state is popped first so the check below sees the state underneath it. From
                // Crash the run restarts at the checkpoint; from any other state the game
                // unpauses.
                Controller.PopState();
                // pausing from crash mode,
                // continue retry from checkpoint
                if (Controller.GetCurrentState() == UIController.MenuState.Crash)
                {
                    Controller.RetryFromCheckpoint();
                }
                else
                {
                    Controller.UnpauseGame();
                }
                return true;
            case "buttonActivateCoins":
                if (PlayerData.Instance.PowerUpCount > 0)
                {
                    MenuItemClick(menuItem, PowerUpType.Coins);
                }
                else
                {
                    UIController.Instance.PushState(UIController.MenuState.PopupShopIngame);
                }
                return true;
            case "buttonActivateSteering":
                if (PlayerData.Instance.PowerUpCount > 0)
                {
                    MenuItemClick(menuItem, PowerUpType.SlowMotion);
                }
                else
                {
                    UIController.Instance.PushState(UIController.MenuState.PopupShopIngame);
                }
                return true;
            case "buttonActivateEndurance":
                if (PlayerData.Instance.PowerUpCount > 0)
                {
                    MenuItemClick(menuItem, PowerUpType.RubberPlane);
                }
                else
                {
                    UIController.Instance.PushState(UIController.MenuState.PopupShopIngame);
                }
                return true;
        }
        return false;
    }
}
