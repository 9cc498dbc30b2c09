/*
 * Drives the screen shown after a crash. ShowMenu reads the current stage's type and statistics to
 * fill the distance and crash texts, the status frame, the branded link and the progress bar.
 * OnItemClicked routes button taps to controller state changes. Challenge stages show the all-time
 * challenge distance instead of a crash count, and they hide the star button and the progress bar.
 * The tapAgain retry takes two taps, tracked by tappedOnce, which is cleared on show, on hide and
 * on any other click.
 */
using UnityEngine;
using RENROREX;

public class ScreenCrash : MenuBase
{
	/// <summary>
	/// Opened by the branded link when no branded texture is in use.
	/// </summary>
	const string urlEpic = "http://cloud.studio.example/link/redirect/ua/?t=angrybirdsepicfull&r=web";

	public GameObject starButton;
	public TextMesh distanceText;
	public TextMesh crashesText;
	public bool tappedOnce;

	public GameObject brandedLink;
	
	public tk2dSpriteAnimator statusBox;
	
	public GameObject levelProgressParent;
	public GameObject levelProgressStart;
	public GameObject levelProgressEnd;
	public GameObject levelProgressPlane;

	bool challengeMode;
    
	public override void Awake ()
	{
		ourState = UIController.MenuState.Crash;

		base.Awake ();
		CheckForBrandedTexture();
	}

	public override void ShowMenu ()
	{
		base.ShowMenu ();
		
		challengeMode = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType
						== StageType.Challenge;
		
		starButton.SetActive(!challengeMode);
        
		distanceText.text = Utils.DistanceFormat(Statistics.Instance().TotalDistance);
		if(challengeMode) {
			crashesText.text = Utils.DistanceFormat(Statistics.Instance().GetStageRecord(StageManager.Instance.CurrentStage).challengeAlltimeDistance);
			// Both texts go through the same formatter, so frame 2 marks a run that matches the
			// all-time challenge record as displayed, and frame 1 marks any other run.
			if(crashesText.text == distanceText.text) {
				statusBox.SetFrame(2);
			}else {
				statusBox.SetFrame(1);
			}
			levelProgressParent.SetActive(false);
		}else {
			crashesText.text = Statistics.Instance().Crashes.ToString();
			statusBox.SetFrame(0);
			levelProgressParent.SetActive(true);
		}

		// Solve for each stages set level Branded true/false
		Buttons.Show();
		
		if (StageManager.Instance.GetStageInfo (StageManager.Instance.CurrentStage).isBrandedLevel) {
			brandedLink.SetActive (true);
			CheckForBrandedTexture ();
		} else {
			brandedLink.SetActive (false);
		}

		UpdateLevelProgress ();

		tappedOnce = false;
	}
	void CheckForBrandedTexture(){
		BrandedObjectComponent brandedComponent = brandedLink.GetComponent<BrandedObjectComponent> ();
		// Applies the branded sprite only when branding is ready and the component is not already
		// using its texture.
		if (brandedComponent && Advertisement.Instance.BrandingReadyAtLevelStart && !brandedComponent.UsesBrandedTexture )
		{
			brandedComponent.ApplyBrandedSprite();
		}
	}
	public override void HideMenu()
	{
		base.HideMenu();

		tappedOnce = false;
	}

	void UpdateLevelProgress () {
		Vector3 start = levelProgressStart.transform.position;
		Vector3 end = levelProgressEnd.transform.position;
		// LevelProgress is the Lerp factor, clamped to 0..1, so 0.25 puts the plane a quarter of
		// the way from the start marker to the end marker.
		levelProgressPlane.transform.position = Vector3.Lerp (start, end, Statistics.Instance().LevelProgress);
	}

	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		// While a challenge stage has no tries left, every click is intercepted and opens the
		// no-retries screen instead of its own action.
		if(challengeMode && Statistics.Instance().GetStageTries(StageManager.Instance.CurrentStage) <= 0) {
			// The no-retries screen buys its tries for the selected stage, which the world map may
			// have changed since this stage was loaded.
			StageManager.Instance.SelectedStage = StageManager.Instance.CurrentStage;
			Controller.PushState(UIController.MenuState.NoMoreRetries);
			return true;
		}
		if (menuItem.name == "tapAgain")
		{
			// The first tap only arms tappedOnce, and the second tap retries from the checkpoint.
			if (tappedOnce) {
				Controller.RetryFromCheckpoint();

			} else {
				tappedOnce = true;
			}
			return true;
		}

		tappedOnce = false;

		switch(menuItem.name)
		{
		case "brandedLink":
		{
			Utils.DebugLog ("BRANDED link clicked");
			BrandedObjectComponent brandedComponent = brandedLink.GetComponent<BrandedObjectComponent>();
			// With a branded texture the click goes to the advertisement handler; otherwise the
			// fixed URL opens.
			if (brandedComponent != null && brandedComponent.UsesBrandedTexture)
			{
				Advertisement.Instance.HandleIngameNativeClick();
			} else {
				Application.OpenURL(urlEpic);
			}
		}
			return true;
			
		case "buttonLevelStats":
			StageManager.Instance.SelectedStage = StageManager.Instance.CurrentStage;
			Controller.PushState (UIController.MenuState.StageStart);
			return true;

		case "buttonRestart":
		    Controller.SwitchState(UIController.MenuState.RestartWarning);
			return true;

		case "buttonRetry":
			Controller.RetryFromCheckpoint();
			return true;

		case "buttonShowMenu":
			Buttons.Show();
			return true;
		case "buttonPowerUps":
			Controller.PushState(UIController.MenuState.PowerUps);
			// This case breaks instead of returning, so it reaches return false after pushing the
			// power-ups state.
			break;
		}
		
		return false;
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
}
