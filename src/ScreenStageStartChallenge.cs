/*
 * Shows a challenge stage's start screen with the stage name, remaining tries, all-time challenge
 * distance and a description, and handles its buttons. Awake builds the TextMesh parameters and
 * leaves the platform icon animator on its leaderboard clip. ShowMenu shows both buttons, disables
 * the shared bar and calls UpdateStageDetails, which stores the try count in the tries field. Fly
 * reads that field: with tries left it dispatches StageSelected, pops the menu and loads the
 * stage, and with none it pushes the NoMoreRetries screen.
 */
using UnityEngine;
using StageSignal = RENROREX.Signals.BubbleSignal;

public class ScreenStageStartChallenge : MenuBase {

    
    public TextMesh textDescription;
    public TextMesh textStageName;
    public TextMesh textDistance;
    public TextMesh textRetries;
    public TextMesh textDistanceValue;
    public TextMesh textRetriesValue;
    public TextMeshParameters textStageNameParams;
    public TextMeshParameters textRetriesParams;
    public TextMeshParameters textDistanceParams;
    public TextMeshParameters textDescriptionParams;
    public GameObject flyButton;
    public GameObject highscoreButton;
    public tk2dSpriteAnimator googlePlayAndGC;

    public GameObject buttonControls;
    
	private StageSignal _signal;
    private string currentStage;
    private int tries;


    public override void Awake()
    {
		_signal = new StageSignal(this.transform);
        ourState = UIController.MenuState.StageStartChallenge;
        textStageNameParams = new TextMeshParameters(textStageName);
        textRetriesParams = new TextMeshParameters(textRetries);
        textDistanceParams = new TextMeshParameters(textDistance);
        textDescriptionParams = new TextMeshParameters(textDescription);

        // Play followed by Stop selects this clip on the icon without leaving it playing.
        googlePlayAndGC.Play("GooglePlay_Leaderboards");
        googlePlayAndGC.Stop();        
        base.Awake();
    }
	#region User Defined Methods

    /// <summary>
    /// Shows the menu screen
    /// </summary>
    public override void ShowMenu()
    {
        flyButton.SetActive(true);
        highscoreButton.SetActive(true);

		base.ShowMenu();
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

        Localizer.ResolveDynamicToTextMesh(textRetries, textRetriesParams, "STR_SRC59", new object[] { });
        Localizer.ResolveDynamicToTextMesh(textDistance, textDistanceParams, "STR_SRC60", new object[] { });

        // A negative count is clamped to 0, so -1 shows "0" and makes Fly open NoMoreRetries.
        tries = stats.GetStageTries(currentStage);
        tries = (tries < 0) ? 0 : tries;
        textRetriesValue.text = tries.ToString();
        textDistanceValue.text = Utils.DistanceFormat(record.challengeAlltimeDistance);

        Localizer.ResolveDynamicToTextMesh(textDescription, textDescriptionParams, "STR_SRC61", new object[] {  });
        // The localized description is rewritten by Utils.ResolveTextSize with 30 before it is
        // shown.
        textDescription.text = Utils.ResolveTextSize(textDescription.text, 30);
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
            case "buttonHighscoresGCPlay":
                // If the user is not signed in, authentication runs first, and the leaderboard UI
                // opens only when its callback reports success. A failed sign-in shows nothing.
                if (Social.localUser.authenticated)
                    Social.ShowLeaderboardUI();
                else
                    Social.localUser.Authenticate((bool authenticated) =>
                    {
                        if (authenticated)
                            Social.ShowLeaderboardUI();
                    });
                break;
            case "buttonFly":
                {
                    // This uses the value stored by the last UpdateStageDetails, not a fresh read
                    // from Statistics.
                    if(tries > 0)
                    {
                        _signal.Dispatch(new StageSelected());

                        if (GameObject.FindObjectOfType<FlyController>() != null)
                        {
                            GameObject.FindObjectOfType<FlyController>().ResetParent();
                        }

                        Controller.PopState();
						StageManager.Instance.LoadStage(StageManager.Instance.SelectedStage);
                    }
                    else
                    {
                        // With no tries left, this screen stays on the stack and NoMoreRetries is
                        // pushed over it.
                        Controller.PushState(UIController.MenuState.NoMoreRetries, true);
                    }
                    return false;
                }
                default:
                    // go back to the previous menu
                    Controller.PopState();
                    break;
        }

        return true;
    }

    #endregion
}
