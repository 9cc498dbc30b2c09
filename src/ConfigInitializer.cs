/*
 * Boot sequence run as a state machine in Update, one step per frame. It plays the intro movie,
 * clears the fader, starts the config download, then waits until the download ends and at least 2
 * s have passed. It then fades the black overlay in over about half a second, loads the Master
 * scene additively and destroys the intro once menus are loaded. DontDestroyOnLoad keeps the
 * object alive across scene loads.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using RENROREX;
using RENROREX.Signals;
using Pathfinding.Serialization.JsonFx;
using Random = UnityEngine.Random;


public class ConfigInitializer : MonoBehaviour
{
	private const string FLURRY_APIKEY = "YOUR_FLURRY_API_KEY";
	
	
	public GameObject introParent;
		
	private float fadeAlpha;
	private float loadStartTime;
	
	private State state;

	public SpriteRenderer fader;
	
	private AsyncOperation masterLoader;
	
	private void Awake()
	{
		Singleton<Resolution>.Instance.ScreenViewport = new Rect(0, 0, Screen.width, Screen.height);
		Singleton<Resolution>.Instance.RenderViewport = new Rect(0, 0, Screen.width, Screen.height);
		
		// The fader starts fully black.
		fader.material.color = new Color(0, 0, 0, 1);
		
		Application.targetFrameRate = 30;
		
		// Analytics sessions report on pause and on close.
		FlurryBinding.setSessionReportsOnCloseEnabled(true);
		FlurryBinding.setSessionReportsOnPauseEnabled(true);
		FlurryBinding.startSession (FLURRY_APIKEY);
		
		state = State.PlayVideo;
		
		Time.timeScale = 1;
	}
	
	private void Start()
	{		
		DontDestroyOnLoad(this);
	}
	
	private void Update()
	{
		switch(state)
		{
			case State.PlayVideo:
				Handheld.PlayFullScreenMovie("retry_intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
				state = State.SetAlpha;
				break;
			case State.SetAlpha:
				fader.material.color = new Color(0, 0, 0, 0);
			state = State.LoadAssets;
				break;
		case State.LoadAssets:
			FlurryBinding.logEvent("AssetsLoading", true);
			Singleton<GameConfig>.Instance.TryDownloadConfig();
			state = State.WaitAssets;
			// Real time is used so the minimum 2 s wait holds whatever the time scale.
			loadStartTime = Time.realtimeSinceStartup;
			break;
		case State.WaitAssets:
			if(!GameConfig.Instance.IsDownloading && loadStartTime + 2f < Time.realtimeSinceStartup)
			{
				fadeAlpha = 0;
				
				FlurryBinding.logEvent("AssetsLoading", false);
				
				state = State.Fade;
			}
			break;
		case State.Fade:
			// Rises by 2 per second, so full alpha comes after about 0.5 s.
			fadeAlpha += Time.deltaTime * 2;
			if(fadeAlpha >= 1)
			{
				fadeAlpha = 1;
				state = State.FadeDone;
			}
			fader.material.color = new Color(0, 0, 0, fadeAlpha);
			break;
		case State.FadeDone:
			fader.material.color = new Color(0, 0, 0, 0);
			
			masterLoader = Application.LoadLevelAdditiveAsync("Master");
			
			state = State.LoadingMaster;
			break;
		case State.LoadingMaster:
			if(masterLoader.isDone)
				state = State.Finish;
			break;
		case State.Finish:
			// Keeps checking each frame until the menus report loaded.
			if(UIController.Instance.MenusLoaded)
			{
				Destroy(introParent);
			}
			break;
		}
	}
	
	/// <summary>
	/// LoadingMaster is listed last but runs before Finish; only the switch decides the order.
	/// </summary>
	private enum State
	{
		PlayVideo,
		SetAlpha,
		LoadAssets,
		WaitAssets,
		Fade,
		FadeDone,
		Finish,
		LoadingMaster
	}
}
