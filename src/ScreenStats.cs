/*
 * Shows the stats screen with the achievement list, and opens the platform achievements and
 * leaderboard UIs. ShowMenu hands achievementContainer to AchievementManager.UpdateUIItems only
 * the first time and passes null on every later show. It then shows the shared button bar with the
 * stats button selected but hidden, and HideMenu reverses both. Close switches to the main menu.
 */
using UnityEngine;
using StageSignal = RENROREX.Signals.BubbleSignal;

public class ScreenStats : MenuBase {
    public GameObject achievementContainer;
    public tk2dSpriteAnimator googlePlayAndGC;
    public GameObject googlePlayLeaderboards;
    private bool addAchievementContainer = false;

    public override void Awake()
    {
        ourState = UIController.MenuState.Stats;

        // Play then Stop leaves the icon on the achievements clip without playing it.
        googlePlayAndGC.Play("GooglePlay_Achievements");
        googlePlayAndGC.Stop();
        
        base.Awake();
    }
	#region User Defined Methods

    /// <summary>
    /// Shows the menu screen
    /// </summary>
    public override void ShowMenu()
    {
        base.ShowMenu();

        // The container is passed only once per instance; later shows pass null.
        if(!addAchievementContainer)
        {
            addAchievementContainer = true;
            AchievementManager.Instance.UpdateUIItems(achievementContainer);
        }
        else
        {
            AchievementManager.Instance.UpdateUIItems(null);
        }

        Buttons.SetButtonSelected("stats", true);
        Buttons.Show();
        Buttons.HideButton("stats");
    }

    /// <summary>
    /// Hides the menu screen
    /// </summary>
    public override void HideMenu()
    {
        Buttons.SetButtonSelected("stats", false);
        Buttons.Hide();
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
            case "buttonClose":
                Controller.SwitchState(UIController.MenuState.Mainmenu);
                return true;
			case "buttonGCPlay":
				// The same sign-in-then-show pattern is used for achievements here and for
				// leaderboards below. A failed authentication shows nothing.
				if (Social.localUser.authenticated)
				Social.ShowAchievementsUI ();
				else
					Social.localUser.Authenticate ((bool authenticated) => {
						if (authenticated)
							Social.ShowAchievementsUI ();
						
					});
				return true;
			case "buttonHighscoresGCPlay":
				if (Social.localUser.authenticated)
				Social.ShowLeaderboardUI ();
				else
					Social.localUser.Authenticate ((bool authenticated) => {
						if (authenticated)
							Social.ShowLeaderboardUI ();
						
					});
				return true;
        }
        // Items not named here return false.
        return false;
    }

    #endregion
}
