/*
 * Pause overlay. On show it reveals the button bar and fills the distance text and the crash or
 * challenge-record text. It also moves a plane marker along a progress line by the level progress
 * fraction and shows an ad when one is available. Start creates the signal and sets up the ad
 * service once, using the screen rectangle of a placeholder renderer. Clicks resume, restart,
 * retry from a checkpoint, or open stage stats or power-ups; the tapAgain item needs two taps in a
 * row to unpause.
 */
using UnityEngine;
using RENROREX;

public class ScreenPause : MenuBase
{
	public GameObject starButton;
	public GameObject skipStage;
	public TextMesh distanceText;
	public TextMesh crashesText;
	
	/// <summary>
	/// Set by the first tapAgain tap and cleared by any other click and on both show and hide, so
	/// only two consecutive tapAgain taps unpause.
	/// </summary>
	public bool tappedOnce = false;
	
	public tk2dUIItem playButton;

	
	public tk2dSpriteAnimator statusBox;
	
	public GameObject levelProgressParent;
	public GameObject levelProgressStart;
	public GameObject levelProgressEnd;
	public GameObject levelProgressPlane;
	
	private RENROREX.Signals.BubbleSignal _signal;
	
	public MeshRenderer adPositioning; // For getting position within the screen
    public GameObject adFrame;
	
	private bool adsInitialized = false;
	
	private bool challengeMode;
	
	public override void Awake()
	{
		ourState = UIController.MenuState.Pause;	
		
		skipStage.SetActive(false);
		
		base.Awake();
	}

	void Start()
	{
		_signal = new RENROREX.Signals.BubbleSignal(this.transform);
		
		// Set ad positions.
		
		SetAdBounds();
	}

	
	/// <summary>
	/// Converts the placeholder renderer's world bounds to a screen rectangle and passes it to the
	/// ad service. Afterwards the renderer and frame are hidden, and adsInitialized stops this from
	/// running twice.
	/// </summary>
	private void SetAdBounds()
	{
		if (adsInitialized)
			return;
	
        Bounds b = adPositioning.bounds;

        Rect r = Singleton<Resolution>.Instance.WorldBoundToActualScreenRect(b.min, b.max, Camera.camera);

        Utils.DebugLog(string.Format("Setting news position to: {0},{1} x {2},{3}", r.x, r.y, r.width, r.height));

        Singleton<Advertisement>.Instance.Init(this.transform, r);
        adsInitialized = true;
        adPositioning.enabled = false;
        adFrame.SetActive(false);
    }

	
	public  override void ShowMenu()
	{
		base.ShowMenu();
		
		
		Buttons.Show();
		
		// Reset the play button to its first frame
		playButton.GetComponentInChildren<tk2dSpriteAnimator>().SetFrame(0);
		
		challengeMode = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType == StageType.Challenge;
		
		starButton.SetActive(!challengeMode);
		
		tappedOnce = false;
		
		distanceText.text = Utils.DistanceFormat(Statistics.Instance().TotalDistance);
		
		if (challengeMode)
		{
			// The status frame below compares the formatted texts, so two distances that format
			// the same count as equal.
			crashesText.text = Utils.DistanceFormat(Statistics.Instance().GetStageRecord(StageManager.Instance.CurrentStage).challengeAlltimeDistance);
			
			// If equal it means that we were the first to fly the challenge, and thats AWESOME!
			statusBox.SetFrame(crashesText.text == distanceText.text ? 2 : 1);
			
			levelProgressParent.SetActive(false);
		}
		else
		{
			crashesText.text = Statistics.Instance().Crashes.ToString();
			
			statusBox.SetFrame(0);
			
			levelProgressParent.SetActive(true);
		}
		
		// SHOW ADS AWESOME
		if(Singleton<Advertisement>.Instance.AdAvailable)
		{
		    Singleton<Advertisement>.Instance.Show();
			adFrame.SetActive(true);
		}
		else
		{
		    adFrame.SetActive(false);
		}
		
		UpdateLevelProgress();
	}
	
	private void UpdateLevelProgress()
	{
		Vector3 start = levelProgressStart.transform.position;
		Vector3 end = levelProgressEnd.transform.position;
		
		// LevelProgress is the Lerp fraction, clamped by Lerp to 0 to 1. A value of 0.25 places
		// the plane a quarter of the way from start to end.
		levelProgressPlane.transform.position = Vector3.Lerp(start, end, Statistics.Instance().LevelProgress);
	}
	
	public override void HideMenu()
	{
		Singleton<Advertisement>.Instance.Hide();
		base.HideMenu();
		tappedOnce = false;
	}
	
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		if(menuItem.name == "tapAgain")
		{
			if(tappedOnce)
			{
				Controller.UnpauseGame();
			}
			else
			{
				tappedOnce = true;
			}
			
			return true;
		}
		
		tappedOnce = false;
		
		switch(menuItem.name)
		{
			
			case "buttonLevelStats":
		
				Singleton<Advertisement>.Instance.Hide();
				// The world map may have selected another stage since this one was loaded.
				StageManager.Instance.SelectedStage = StageManager.Instance.CurrentStage;
				Controller.PushState(UIController.MenuState.StageStart, true);
				return true;
				
			case "buttonCheatSkipStage":
				_signal.Dispatch(new StageFinished(StageManager.Instance.CurrentStage));
				break;
				
			case "buttonPause":
				Controller.UnpauseGame();
				break;
			case "buttonRestart":
				// Warn about restarting
				Controller.SwitchState(UIController.MenuState.RestartWarning);
				break;
			case "buttonRetry":
				// Retrying from a checkpoint costs one try on challenge stages; normal stages do
				// not count tries.
				Controller.RetryFromCheckpoint();
				
				if (StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType == StageType.Challenge)
				{
					Statistics.Instance().ReduceStageTry(StageManager.Instance.CurrentStage);
				}
				
				break;
			case "buttonPowerUps":
				Singleton<Advertisement>.Instance.Hide(); // Hide add
				Controller.PushState(UIController.MenuState.PowerUps, true);
				break;
			}
			
		// Only tapAgain and buttonLevelStats return true; the other buttons act but still report
		// false.
		return false;
	}
	
	public override bool OnItemRelease(tk2dUIItem menuItem)
	{
		return false;
	}
	
	public override bool OnItemDown(tk2dUIItem menuItem)
	{
		if(menuItem.name == "buttonPause")
		{
			// Pressing buttonPause switches its sprite animator to frame 1.
			menuItem.GetComponentInChildren<tk2dSpriteAnimator>().SetFrame(1);
		}
		
		return false;
	}
	
	public override bool OnItemUp(tk2dUIItem menuItem)
	{
		return false;
	}

}
