using UnityEngine;
using RENROREX;
using RENROREX.Signals;
/// <summary>
/// Script class for a stage end menu, shown after completing a stage, manages all buttons
/// and animations shown in this menu. Made for the WorldMap2
/// Context: Menu
/// </summary>
public class ScreenStageFinished : MenuBase
{
	//COMPONENTS!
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
	
	public tk2dSpriteAnimator animStar1;
	public tk2dSpriteAnimator animStar2;
	public tk2dSpriteAnimator animStar3;
	
	public tk2dSpriteAnimator difficulty;

	//TIMER, to allow for a pause inbetween animations, content to be shown before and allow for gamefeel
	private float animateTimer = 0f;
	// IMPORTANT: the last frame of the star animations, required so animations don't stop after
	// showing just one frame.
	private static int LastFrame = 15;
	//How many seconds to wait between each frame, 1 / (how many frames per second)
	private static float FrameInterval = 0.08333334f; //12 FPS
	//BOOLS! NOTE: Not pretty, should be in enum, but for simplicity
	private int animateFrame;
	private bool pass1 = false; //passed the 1st star criteria (shows first if activated)
	private bool pass2 = false; //all the same logic, for all three
	private bool pass3 = false;
	
	public TextMeshParameters textStageNameParams;
	public TextMeshParameters textStar1Params;
	public TextMeshParameters textStar2Params;
	public TextMeshParameters textStar3Params;
	public TextMeshParameters textDistanceParams;
	public TextMeshParameters textCrashesParams;
	
	string currentStage;
	BubbleSignal _signal;
	
	
	public override void Awake()
	{
        ourState = UIController.MenuState.StageEnd;
		_signal = new BubbleSignal(transform);
		//Create the parameter structs for text formatting
		textStar1Params = new TextMeshParameters(textStar1);
		textStar2Params = new TextMeshParameters(textStar2);
		textStar3Params = new TextMeshParameters(textStar3);
		textDistanceParams = new TextMeshParameters(textDistance);
		textCrashesParams = new TextMeshParameters(textCrashes);
	    textStageNameParams = new TextMeshParameters(textStageName);
		base.Awake();
	}
	
	public override void Update()
	{
		if ( Controller.CurrentState != UIController.MenuState.StageEnd )
		{
			return;
		}
		base.Update();
		//This trail of ifs is a little unpretty, but I determined it was sadly the easiest way.
		if (pass1||pass2||pass3)
		{		animateTimer -= Time.deltaTime;
			if (animateTimer <= 0) 
			{
				animateTimer = FrameInterval; //RESET Timer
				//What animation the passed criteria to animate
				if (pass1) 
				{
					animStar1.SetFrame( animateFrame++);
					if (animateFrame == 1)
					{
						PlayStarSound(animStar1.transform);
					}
					if (animateFrame == LastFrame){
						animateFrame = 0; //RESET
						pass1 = false;
					}
				}
				else if (pass2) 
				{
					animStar2.SetFrame( animateFrame++);
					if (animateFrame == 1)
					{
						PlayStarSound(animStar2.transform);
					}
					if (animateFrame == LastFrame) {
						animateFrame = 0; //RESET
						pass2 = false;
					}
				}
				else if (pass3) 
				{
					animStar3.SetFrame( animateFrame++);
					if (animateFrame == 1)
					{
						PlayStarSound(animStar3.transform);
					}
					if (animateFrame == LastFrame) {
						animateFrame = 0; //RESET
						pass3 = false;
					}
				}
				// Else Stop Animating !DONE
			}
		}
	}

	void PlayStarSound(Transform star)
	{
		if (Settings.Instance() != null && Settings.Instance().SfxEnabled)
		{
			star.audio.Play();
		}
	}
	
	//COMMANDS!
	public override void ShowMenu()
	{
		animateTimer = 1f;
		base.ShowMenu();
		Buttons.Hide();
		UpdateStageDetails(StageManager.Instance.CurrentStage);
		_signal.Dispatch( new StageFinishedPlayMusic());
	}
	
	//Displaying stuff in menu depending on Statistics and Stage data:
	public void UpdateStageDetails(string stageID){
		currentStage = stageID;
		StageInfo _info = StageManager.Instance.GetStageInfo(currentStage);
		Statistics _stats = Statistics.Instance();
		Statistics.StageRecord _record = _stats.GetStageRecord(currentStage);
		Statistics.StageRecord _previousRecord = _stats.LastRecord;

		Utils.SetStageName(textStageName, textStageNameParams, _info, stageID);
		
		Localizer.ResolveDynamicToTextMesh(textStar1, textStar1Params, "STR_SRC41");
		Localizer.ResolveDynamicToTextMesh(textStar2, textStar2Params, "STR_SRC42",_info.MedalCrashCount);
		Localizer.ResolveDynamicToTextMesh(textStar3, textStar3Params, "STR_SRC43",_info.MedalDistance);

        // A distance of 0 in the last record means no earlier run, which is treated as a new
        // record. Lower distance and crashes count as better.
        if( _previousRecord.distance == 0 || _previousRecord.distance > _record.distance)
        {
            Localizer.ResolveDynamicToTextMesh( textDistance, textDistanceParams, "STR_SRC46", _record.distance);
            recordBoxDistance.renderer.enabled = true;
        }
        else
        {
            textDistance.text = string.Format("{0:0.00}", _stats.TotalDistance);
            recordBoxDistance.renderer.enabled = false;
        } 
        if( _previousRecord.distance == 0 || _previousRecord.crashes > _record.crashes)
        {
            Localizer.ResolveDynamicToTextMesh(textCrashes, textCrashesParams, "STR_SRC47",_record.crashes);
            recordBoxCrashes.renderer.enabled = true;
        }
        else
        {
            textCrashes.text = string.Format("{0}", _stats.Crashes);
            recordBoxCrashes.renderer.enabled = false;
        }
        
        textCoins.text = string.Format("{0}/{1}", _record.coinsCollected, _record.coins);
		// A stored total of zero falls back to the stage's own checkpoint count.
		textCheckpoints.text = string.Format("{0}/{1}", _record.checkpointsOpened, _record.checkpoints == 0 ? _info.CheckpointsInStage : _record.checkpoints);

		//Set medals earned accodingly:
		if(_previousRecord.distance > 0)
		{
			animStar1.SetFrame (LastFrame - 1);
		}else{
			pass1 = true;
			animStar1.SetFrame (0);
		}
		
		if(_info.MedalCrashCount >= _previousRecord.crashes)
		{
			animStar2.SetFrame (LastFrame - 1);
		}else{
			animStar2.SetFrame (0);
			pass2 = (_info.MedalCrashCount >= _record.crashes);
		}

		if(_previousRecord.distance > 0 && _info.MedalDistance >= _previousRecord.distance) 
		{
			animStar3.SetFrame (LastFrame - 1);
		}else{
			animStar3.SetFrame (0);
			pass3 = (_info.MedalDistance >= _record.distance);
		}
		difficulty.SetFrame (_info.Difficulty);
		// Store current statistics into last statistics (used for comparison of same level improvements)
		_stats.LastRecord = _record;
	}
	
	public override void HideMenu(){
        Buttons.Hide();
		base.HideMenu();
	}
	
	//Handle User input communications:
	public override bool OnItemClicked(tk2dUIItem menuItem){
		switch(menuItem.name){
			case "buttonNextLevel":
			{
				var _info = StageManager.Instance.GetStageInfo( StageManager.Instance.CurrentStage);
				// An interstitial is shown at most once per stage (the HPlayerPrefs key is
				// stored). While it shows, the screen does not switch to the world map.
				if ( Singleton<Advertisement>.Instance != null 
					&& Singleton<Advertisement>.Instance.InterstitialReady
					&& !_info.isBrandedLevel
					&& !_info.noBrandedInterstitial
					&& !HPlayerPrefs.HasKey( "BrandedDone_" + StageManager.Instance.CurrentStage))
				{
					HPlayerPrefs.SetInt( "BrandedDone_" + StageManager.Instance.CurrentStage, 1);
					HPlayerPrefs.Save();
					BackgroundMusic.Instance.RewardMute();
					Singleton<Advertisement>.Instance.ShowInterstitial();
				}
				else
				{
					_signal.Dispatch( new StageFinishedToMenu());
					Controller.SwitchState( UIController.MenuState.WorldMap);
				}
				return true;
			}
			case "buttonRestart": Controller.RestartStage();break;
			case "buttonLeaderboards":
				Controller.PushLeaderboards(Leaderboards.BoardType.Friends, StageManager.Instance.CurrentStage, false);
				break;
			default: return false;
		}
		return true;
	}
}
