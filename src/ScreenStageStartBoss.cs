/*
 * Shows a stage's start screen with the stage name, the three star goals, the player's best
 * distance and crash count, coins, checkpoints and difficulty, and handles its buttons. Awake
 * wraps each localized TextMesh in a TextMeshParameters before calling base.Awake. ShowMenu
 * chooses which buttons to show from the previous menu state, shows the menu, disables the shared
 * Buttons bar and fills the texts through UpdateStageDetails for the selected stage. HideMenu
 * re-enables the bar. Pressing Fly either resumes or retries the stage already running, or
 * dispatches StageSelected, pops this menu and loads the selected stage.
 */
using UnityEngine;
using StageSignal = RENROREX.Signals.BubbleSignal;


public class ScreenStageStartBoss : MenuBase {
    
    public TextMesh textStageName;
    public TextMesh textDistance;
    public TextMesh textCrashes;
    public TextMesh textCheckpoints;
    public TextMesh textCoins;
    public Renderer recordBoxDistance;
    public Renderer recordBoxCrashes;
    public TextMesh textStar1;
    public TextMesh textStar2;
    public TextMesh textStar3;
    public TextMeshParameters textStageNameParams;
    public TextMeshParameters textStar1Params;
    public TextMeshParameters textStar2Params;
    public TextMeshParameters textStar3Params;
    public TextMeshParameters textDistanceParams;
    public TextMeshParameters textCrashesParams;
    public tk2dSpriteAnimator animStar1;
    public tk2dSpriteAnimator animStar2;
    public tk2dSpriteAnimator animStar3;
    public tk2dSpriteAnimator difficulty;
    public GameObject flyButton;
    public GameObject highscoreButton;


	public StageSignal _signal;
    private string currentStage;
    private static readonly string STR_NOT_COMPLETED = "-";
    /// <summary>
    /// Frame set on a star animator when that star counts as earned; frame 0 is set when it is not.
    /// </summary>
    private static readonly int LastFrame = 14;
    
    public override void Awake()
    {
		// Bound to this transform; OnItemClicked dispatches StageSelected through it before
		// loading a stage.
		_signal = new StageSignal(this.transform);
        // A normal stage's start screen is this class too; it sets its own state first.
        if (ourState == UIController.MenuState.Init)
            ourState = UIController.MenuState.StageStartBoss;
        // These must exist before UpdateStageDetails runs, since every Localizer call there takes
        // the matching parameters object.
        textStar1Params = new TextMeshParameters(textStar1);
        textStar2Params = new TextMeshParameters(textStar2);
        textStar3Params = new TextMeshParameters(textStar3);
        textDistanceParams = new TextMeshParameters(textDistance);
        textCrashesParams = new TextMeshParameters(textCrashes);
        textStageNameParams = new TextMeshParameters(textStageName);		
        base.Awake();
    }

	#region User Defined Methods

    /// <summary>
    /// Shows the menu screen
    /// </summary>
    public override void ShowMenu()
    {
        // Coming back from Crash, Pause or Ingame means the screen was opened during play, so Fly
        // and Highscores are hidden; from any other state both are shown.
        UIController.MenuState lastState = Controller.GetPreviousState();
        if (lastState == UIController.MenuState.Crash ||
            lastState == UIController.MenuState.Pause ||
            lastState == UIController.MenuState.Ingame)
        {
            flyButton.SetActive(false);
            highscoreButton.SetActive(false);
        }
        else
        {
            flyButton.SetActive(true);
            highscoreButton.SetActive(true);
        }

        base.ShowMenu();
        // Disabled after base.ShowMenu has run; HideMenu enables the bar again, so the two calls
        // must stay paired.
        Buttons.Disable();

        UpdateStageDetails(StageManager.Instance.SelectedStage);
    }

    /// <summary>
    /// Updates the details.
    /// </summary>
    public void UpdateStageDetails(string stageID)
    {
        currentStage = stageID;
        StageInfo info = StageManager.Instance.GetStageInfo(currentStage);

        Statistics stats = Statistics.Instance();
        Statistics.StageRecord record = stats.GetStageRecord(currentStage);

        Utils.SetStageName(textStageName, textStageNameParams, info, stageID);
        Localizer.ResolveDynamicToTextMesh(textStar1, textStar1Params, "STR_SRC41", new object[] { });
        Localizer.ResolveDynamicToTextMesh(textStar2, textStar2Params, "STR_SRC42", new object[] { info.MedalCrashCount });
        Localizer.ResolveDynamicToTextMesh(textStar3, textStar3Params, "STR_SRC43", new object[] { info.MedalDistance });
        
        // A positive distance is taken to mean the stage has a record; at zero the values show "-"
        // and all three stars show frame 0.
        if(record.distance > 0)
        {
            Localizer.ResolveDynamicToTextMesh(textDistance, textDistanceParams, "STR_SRC46", new object[] { record.distance });
            Localizer.ResolveDynamicToTextMesh(textCrashes, textCrashesParams, "STR_SRC47", new object[] { record.crashes });

            // Star 1 is earned by any record. Star 2 needs record.crashes <= MedalCrashCount: with
            // a medal of 3, a record of 2 earns it and 4 does not. Star 3 needs record.distance <=
            // MedalDistance: with a medal of 500, a record of 450 earns it.
            animStar1.SetFrame(LastFrame);
            animStar2.SetFrame(info.MedalCrashCount >= record.crashes ? LastFrame : 0);
            animStar3.SetFrame(info.MedalDistance >= record.distance ? LastFrame : 0);
        }
        else
        {
            textDistance.text = STR_NOT_COMPLETED;
            textCrashes.text = STR_NOT_COMPLETED;

            animStar1.SetFrame(0);
            animStar2.SetFrame(0);
            animStar3.SetFrame(0);
        }
        // A record total of 0 falls back to the stage info total: 0 collected, record.coins 0 and
        // CoinsInStage 40 give "0/40". Checkpoints use the same rule.
        textCoins.text = string.Format("{0}/{1}", record.coinsCollected, record.coins == 0 ? info.CoinsInStage : record.coins);
        textCheckpoints.text = string.Format("{0}/{1}", record.checkpointsOpened, record.checkpoints == 0 ? info.CheckpointsInStage : record.checkpoints);
        difficulty.SetFrame(info.Difficulty);
    }

    /// <summary>
    /// Hides the menu screen
    /// </summary>
    public override void HideMenu()
    {
        Buttons.Enable();
        base.HideMenu();
    }

    #endregion
    
    #region Event Handling

    /// <summary>
    /// Called when a button is pressed
    /// </summary>
    /// <param name="menuItem">The UI item that was pressed</param>
    public override bool OnItemClicked(tk2dUIItem menuItem)
    {
        switch (menuItem.name)
        {
            case "buttonHighscores":
                // show score board dialog
                Controller.PushLeaderboards(Leaderboards.BoardType.Friends, StageManager.Instance.SelectedStage, false);
                break;
            case "buttonFly":
                // When the selected stage is the one already loaded, a paused game is unpaused and
                // an unpaused one restarts from its checkpoint; nothing is reloaded.
                if(StageManager.Instance.SelectedStage == StageManager.Instance.CurrentStage)
                    if (UIController.Instance.IsPaused)
                        UIController.Instance.UnpauseGame();
                    else
                        Controller.RetryFromCheckpoint();
                else
                {
					// Dispatched before the new stage loads. Any FlyController found has
					// ResetParent called on it, and this menu is popped before LoadStage.
					_signal.Dispatch(new StageSelected());

                    if(GameObject.FindObjectOfType<FlyController>() != null)
                    {
                        GameObject.FindObjectOfType<FlyController>().ResetParent();
                    }

                    Controller.PopState();
                    StageManager.Instance.LoadStage(StageManager.Instance.SelectedStage);
                }
                // Fly returns false while every other button returns true.
                return false;
            default:
                // go back to the previous menu
                Controller.PopState();
                break;
        }

        return true;
    }

    #endregion
}
