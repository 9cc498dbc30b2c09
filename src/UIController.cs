/*
 * Drives the game's screen flow as a persistent singleton. It loads every menu scene additively,
 * registers each menu as it arrives through AddMenu, and then moves between screens as a small
 * state machine. SwitchState replaces the current screen and discards any history, while PushState
 * and PopState layer popups over a screen using a stack of the states beneath. Button events from
 * every registered menu come back here and go first to the shared MenuButtons, then to the active
 * menu. Messages arriving through Listen, Escape presses and a delay checked in Update choose the
 * next screen, and pausing works by setting Time.timeScale to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using RENROREX.Signals;

public class UIController : MonoBehaviour, IChainListener
{
	/// <summary>
	/// Static, so it is shared through the class rather than the instance; SetFramesPerSecond sets
	/// it false in both of its branches.
	/// </summary>
	public static bool slowerFrameRate;
	public enum MenuState
	{
		Init,
		Intro,
		Load,
		Loading,
		Crash,
		Pause,
		Stats,
		Ingame,
		Settings,
		Mainmenu,
		Reset,
		Shop,
		StageEnd,
		Achievements,
		RestartWarning,
		PopUp,
		PopUpLanguage,
		StageStart,
		StageStartBoss,
		StageStartChallenge,
		Leaderboards,
		PopupShopIngame,
		PowerUps,
		WheelOfFortune,
		WorldMap,
		FlightControl,
		Credits,
		PowerUpsUnlocked,
		NoMoreRetries,
		IOS8Reward,
		QuitWarning,
		Unknown
	}	
	
	public GameObject menuButtons;
	public GameObject PlaneObj;
	public GameObject transportCrash;
	public GameObject transportPause;
	public GameObject transportEnd;
	public GameObject transportClose;

	private MenuButtons buttons;
	/// <summary>
	/// Maps each screen state to the scene that holds its menu. Awake loads every scene listed
	/// here, and AddMenu treats the menus as loaded only once the registered count equals the size
	/// of this map, so a listed state that never registers keeps MenusLoaded false and the intro
	/// never finishes. Init, Load, Achievements and Unknown have no entry and so no menu.
	/// </summary>
	private Dictionary<MenuState, string> menuScenes = new Dictionary<MenuState, string>
	{
		{MenuState.Intro,		"ScreenIntro"},
		{MenuState.Loading,		"ScreenLoading"},
		{MenuState.WorldMap,	"ScreenWorldMap"},
		{MenuState.Crash,		"ScreenCrash"},
		{MenuState.Settings,	"ScreenSettings"},
		{MenuState.RestartWarning,	"ScreenRestartWarning"},
		{MenuState.StageEnd,	"ScreenStageFinished"},
		{MenuState.Pause,		"ScreenPause"},
		{MenuState.Stats,		"ScreenStats"},
		{MenuState.Ingame,		"ScreenIngame"},		
		{MenuState.Reset,		"ScreenReset"},
		{MenuState.Mainmenu,	"ScreenMainmenu"},
		{MenuState.PopUp,		"ScreenPopUp"},
		{MenuState.StageStart,		"ScreenStageStart"},
		{MenuState.StageStartBoss,	"ScreenStageStartBoss"},
		{MenuState.StageStartChallenge,	"ScreenStageStartChallenge"},
		{MenuState.PopupShopIngame,		"ScreenIngamePopupShop"},
		{MenuState.Leaderboards,		"ScreenLeaderboards"},
		{MenuState.PowerUps,		"ScreenPowerUps"},
		{MenuState.FlightControl,		"ScreenFlightControl"},
		{MenuState.WheelOfFortune,		"ScreenPopUpWheelOfFortune"},
		{MenuState.PopUpLanguage,		"ScreenPopUpLanguage"},
		{MenuState.PowerUpsUnlocked,	"ScreenPowerUpsUnlocked"},
		{MenuState.Credits,				"ScreenCredits"},
		{MenuState.NoMoreRetries,		"ScreenNoMoreRetries"},
		{MenuState.IOS8Reward,			"ScreenIOS8Reward"},
		{MenuState.QuitWarning,			"ScreenQuitWarning"},
		{MenuState.Shop,			"ScreenStore"},
	};
	
	private static UIController instance;
	private MenuState previousState;
	/// <summary>
	/// Starts as Init, which has no menu, so SwitchState skips hiding when leaving it.
	/// </summary>
	private MenuState currentState = MenuState.Init;
	private Dictionary<MenuState, MenuBase> menus;
	/// <summary>
	/// Holds the states lying beneath pushed popups. PushState adds to it, PopState takes from it
	/// and SwitchState empties it, so PopState needs a PushState since the latest SwitchState;
	/// popping an empty stack throws.
	/// </summary>
	private Stack<MenuState> menuStack = new Stack<MenuState>();	
	private tk2dUIManager manager;
	private tk2dUIAudioManager audioManager;
	
	private bool firstRun = true;
	private bool stageLoaded = false;
	private bool gameStarted = false;
	
	/// <summary>
	/// Real time at which NewStageLoading arrived; Update counts the delay before StartGame from
	/// this moment, not from the end of loading.
	/// </summary>
	private float stageLoadingTime;
	
	public bool MenusLoaded = false;
			
	private BubbleSignal _uiSignal;

	private bool stageRecordsLoaded = false;

	/// <summary>
	/// Seconds left during which Escape is ignored; ChangeState sets it to 0.25 on every screen
	/// change, so one key release cannot also act on the screen it just opened.
	/// </summary>
	private float pushEscTimer = 0;
	
	/// <summary>
	/// Position for the next registered menu; AddMenu lowers it by 150 after each menu. Example:
	/// the first menu lands at (-300, -100), the second at (-300, -250), and a WorldMap registered
	/// third at (-800, -400).
	/// </summary>
	private Vector3 menuPos = new Vector3(-300f, -100f, 0);
	
	public static UIController Instance
	{
		get
		{
			return instance;
		}
	}
	
	public bool IsPaused
	{
		get;
		private set;
	}
	
	public MenuState CurrentState
	{
		get
		{
			return currentState;
		}
	}
	
	/// <summary>
	/// Keeps this object alive across later non-additive level loads and makes it reachable through
	/// Instance.
	/// </summary>
	void Awake () {
		instance = this;
		stageRecordsLoaded = false;
		
		Object.DontDestroyOnLoad(gameObject);		
		buttons = menuButtons.GetComponent<MenuButtons>();
		buttons.Controller = this;
		audioManager = GetComponent<tk2dUIAudioManager>();				
		// Sound effects are muted through the UI audio source volume; the SettingsChanged branch
		// in Listen repeats this check when the setting changes.
		if (!Settings.Instance().SfxEnabled)
		{
			audioManager.audio.volume = 0f;
		}
		else
		{
			audioManager.audio.volume = 1f;
		}
		menus = new Dictionary<MenuState, MenuBase>();
		currentState = MenuState.Init;
		_uiSignal = new BubbleSignal(this.transform);
		HOTween.Init(false,false,true);
		
		// Load menu scenes
		foreach (var scene in menuScenes)
		{
			// Loads are asynchronous and not awaited: the menus arrive later through AddMenu, and
			// Update waits for MenusLoaded before finishing the intro.
			Application.LoadLevelAdditiveAsync(scene.Value);
		}		
		HideTransports();
		SetFramesPerSecond();
	}	
	
	private void SetFramesPerSecond()
	{
		Application.targetFrameRate = 60;		
		Time.fixedDeltaTime = 0.02f;					
		slowerFrameRate = false;
		
		// On a device whose model string contains this identifier, the target drops to 50 frames
		// per second; the physics step and slowerFrameRate are the same in both branches.
		if((SystemInfo.deviceModel != null) && (SystemInfo.deviceModel != string.Empty) && (SystemInfo.deviceModel.Contains("GT-I9505")) )
		{			
			Application.targetFrameRate = 50;		
			Time.fixedDeltaTime = 0.02f;							
			slowerFrameRate = false;
		}		
	}
		
	/// <summary>
	/// Registers a loaded menu for a state: places it at its own position, disables it, and wires
	/// every tk2dUIItem without a message target to this controller's OnItem handlers.
	/// </summary>
	public void AddMenu(MenuState state, MenuBase menuBase)
	{	
		if (state == MenuState.WorldMap)
		{
			menuBase.transform.position = new Vector3(menuPos.x - 500, menuPos.y, menuPos.z);
		}
		else
		{
			menuBase.transform.position = menuPos;
		}
		menuBase.Disable();
		menuPos.y -= 150;
		// Dictionary.Add throws on a duplicate key, so each state may be registered only once.
		menus.Add(state, menuBase);
		menuBase.Controller = this;
		menuBase.Buttons = buttons;
		var components = menuBase.gameObject.GetComponentsInChildren<tk2dUIItem>();
		foreach (var component in components)
		{
			// set callbacks to all the buttons found
			// if their callbacks are empty.
			if (component.sendMessageTarget == null)
			{
				// Items that already have a target keep it and never reach this controller's
				// handlers.
				component.sendMessageTarget = gameObject;
				component.SendMessageOnClickMethodName = "OnItemClicked";
				component.SendMessageOnDownMethodName = "OnItemDown";	
				component.SendMessageOnReleaseMethodName = "OnItemRelease";
				component.SendMessageOnUpMethodName = "OnItemUp";
			}			
		}
		// Once every state in menuScenes has a menu, Update can run FinishIntro.
		if (menus.Count == menuScenes.Count)
		{
			MenusLoaded = true;
		}
	}

	void Update ()
	{
		// Until all menus are registered, nothing else in Update runs, including Escape handling.
		if (firstRun)
		{			
			if (MenusLoaded)
			{
				FinishIntro();
				firstRun = false;	
			}
		}
		else
		{
			if (stageLoaded)
			{
				// Real time is used, so the countdown still runs while Time.timeScale is 0. The
				// delay is 2 s before the first game and 3 s afterwards, counted from
				// NewStageLoading. Example: on a first run, loading that began at 10 s starts the
				// game on the first frame past 12 s, provided NewStageLoaded has arrived.
				if (stageLoadingTime + (gameStarted ? 3f : 2f) < Time.realtimeSinceStartup)
				{
					stageLoaded = false;
					StartGame();
					// Returning skips Escape handling for this frame.
					return;
				}
			}
			
			if(pushEscTimer > 0)
			{
				pushEscTimer -= tk2dUITime.deltaTime;
			}
			// GetKeyUp is true only in the frame the key is released, and Escape is ignored while
			// the post-change timer runs.
			if((pushEscTimer <= 0) && Input.GetKeyUp(KeyCode.Escape))
			{
				// Popup-like screens close back to the screen beneath. Leaderboards counts only
				// when something was pushed below it, since it can also be current with an empty
				// stack.
				if(((menuStack.Count > 0) && (currentState == MenuState.Leaderboards)) ||
										 (currentState == MenuState.PopUp) ||
										 (currentState == MenuState.PopUpLanguage) ||
										 (currentState == MenuState.StageStart) ||
										 (currentState == MenuState.Credits) ||
										 (currentState == MenuState.StageStartBoss) ||
										 (currentState == MenuState.QuitWarning) ||
										 (currentState == MenuState.StageStartChallenge)
											)
				{
					ClosePopUp();
				}
				else if(currentState == MenuState.Ingame)
				{
					PauseGame();					 
				}
				else if(currentState == MenuState.RestartWarning)
				{
					// Returns to whichever screen was shown before the warning, through a full
					// switch that clears the stack.
					SwitchState(previousState);
				}
				else if(currentState == MenuState.Loading)
				{
					
				}
				else
				{
					// Any other screen gets the quit warning drawn over it, and Escape on the
					// warning closes it again through ClosePopUp.
					PushState(MenuState.QuitWarning, true);	
				}
			}
		}
	}
	
	public void PauseGame()
	{
		DoPause();
		SwitchState(MenuState.Pause);		
	}
	
	/// <summary>
	/// Stops game time but leaves the screen as it is; PauseGame adds the Pause screen, while the
	/// popup methods use this step alone.
	/// </summary>
	void DoPause()
	{
		BackgroundMusic.Instance.MenuPause();
		IsPaused = true;
		Time.timeScale = 0;
	}
	
	public void UnpauseGame()
	{
		DoUnpause();
		SwitchState(MenuState.Ingame);
	}
	
	/// <summary>
	/// Restores time at the slow-motion scale if that power-up is still active, so unpausing does
	/// not cancel it.
	/// </summary>
	void DoUnpause()
	{
		BackgroundMusic.Instance.Play();
		IsPaused = false;
		Time.timeScale = PowerUpManager.Instance.IsEnabled(PowerUpType.SlowMotion) ? SlowMotionPowerUp.slowScale : 1f; 
	}
	
	void OnApplicationPause(bool pausing)
	{
		// Pauses only when the app is suspended during gameplay; resuming does nothing, so the
		// Pause screen is still showing afterwards.
		if(pausing && (currentState == MenuState.Ingame))
		{
			PauseGame();
		}
	}

	/// <summary>
	/// Run once by Update after all menus register. A saved CompletedStage key marks the stage as
	/// over, and the world map is shown here only if stage records are already loaded; otherwise
	/// the StageRecordsLoaded branch in Listen shows it later because StageOver is now set. Without
	/// the key, the last played stage, or else the first stage, is loaded.
	/// </summary>
	public void FinishIntro()
	{
		if(HPlayerPrefs.HasKey("CompletedStage"))
		{
			StageManager.Instance.StageOver = true;
			
			if(stageRecordsLoaded)
			{
				SwitchState(MenuState.WorldMap);
				BackgroundMusic.Instance.MenuPause();
			}
		}
		else
		{
			StageManager.Instance.LoadStage(HPlayerPrefs.GetString("LastStage", StageManager.Instance.FirstStage));
		}
	}
	
	public void RestartStage()
	{
		// The reset is announced before StageOver is cleared and the game restarted.
		_uiSignal.Dispatch(new StageReset(StageManager.Instance.CurrentStage));
		StageManager.Instance.StageOver = false;
		StartGame();
	}
	
	public void ShowPopUpText(string text)
	{
		// Pushed with showBelow, so the current screen stays visible behind the popup, and
		// menus[currentState] below is the popup menu.
		PushState(MenuState.PopUp, true);
		menus[currentState].GetComponent<ScreenPopUp>().SetText(text);
		if((Settings.Instance() != null) && Settings.Instance().SfxEnabled)
		{
			audioManager.Play(Resources.Load<AudioClip>("Audio/PopUp"));
		}		
		// previousState now holds the screen under the popup; over gameplay, time is stopped
		// without the Pause screen, and ClosePopUp restarts it.
		if(previousState == MenuState.Ingame)
		{
			DoPause();
		}
	}

	public void ShowPopUp(string textId, params object[] vars)
	{
		PushState(MenuState.PopUp, true);
		menus[currentState].GetComponent<ScreenPopUp>().SetText(textId, vars);
		if((Settings.Instance() != null) && Settings.Instance().SfxEnabled)
		{
			audioManager.Play(Resources.Load<AudioClip>("Audio/PopUp"));
		}		
		if(previousState == MenuState.Ingame)
		{
			DoPause();
		}
	}
	
	/// <summary>
	/// Pops back to the screen beneath and resumes time only if that screen is gameplay and the
	/// game is paused, as after a popup opened in game.
	/// </summary>
	public void ClosePopUp()
	{
		PopState();
		if(IsPaused && (currentState == MenuState.Ingame))
		{
			DoUnpause();
		}
	}
	
	/// <summary>
	/// Unlike RetryFromCheckpoint, marks the first game as started, so later stage loads wait 3 s
	/// instead of 2 s in Update.
	/// </summary>
	public void StartGame()
	{
		gameStarted = true;
		// The message carries the state being left, because the switch to Ingame happens after the
		// dispatch.
		_uiSignal.Dispatch(new RestartFromCheckpoint(currentState));
		DoUnpause();
		SwitchState(MenuState.Ingame);

	}

	public void RetryFromCheckpoint()
	{
		_uiSignal.Dispatch(new RestartFromCheckpoint(currentState));
		DoUnpause();
		SwitchState(MenuState.Ingame);
	}
	
	public void Failed()
	{
		// Statistics are saved before the crash screen is shown.
		PlaneObj.GetComponent<Statistics>().SaveStats("");

		SwitchState(MenuState.Crash);
	}
	
	void HideMenu()
	{
		menus[currentState].HideMenu();
	}
	
	void ShowMenu()
	{
		// Show the menu
		menus[currentState].ShowMenu();
				
		// Show the transport
		switch (currentState)
		{
			// Each screen group turns on at most one transport object, after all four have been
			// turned off.
			case MenuState.Crash:
				HideTransports();
				transportCrash.SetActive(true);
				break;
			case MenuState.Pause:
				HideTransports();
				transportPause.SetActive(true);
				break;
			case MenuState.StageEnd:
				HideTransports();
				transportEnd.SetActive(true);
				break;
			case MenuState.Intro:
			case MenuState.Loading:
			case MenuState.Ingame:
			case MenuState.RestartWarning:
			case MenuState.PowerUpsUnlocked:
				HideTransports();
				break;
			default:
				HideTransports();
				transportClose.SetActive(true);
				break;
		}
		
		// Once the stage is over, non-popup screens lose the crash, pause and close transports;
		// the end transport is left as set above.
		if (StageManager.Instance.StageOver)
		{
			if (!IsPopUpScreen(currentState))
			{
				transportCrash.SetActive(false);
				transportPause.SetActive(false);
				transportClose.SetActive(false);
			}
		}
		
		// Listeners are told of every screen that becomes visible, including screens restored by
		// PopState.
		_uiSignal.Dispatch(new MenuVisible(currentState));
	}
	
	/// <summary>
	/// Screens listed here count as overlays: the close button pops them, and the StageOver check
	/// in ShowMenu keeps their transports.
	/// </summary>
	private bool IsPopUpScreen(MenuState state)
	{
		if (state == MenuState.Leaderboards
			||state == MenuState.PopUp		
			||state == MenuState.PopupShopIngame
			||state == MenuState.PowerUps		
			||state == MenuState.PopUpLanguage
			||state == MenuState.StageStart
			||state == MenuState.StageStartBoss
			||state == MenuState.PowerUpsUnlocked
			||state == MenuState.NoMoreRetries
			||state == MenuState.IOS8Reward
			||state == MenuState.Credits
			||state == MenuState.QuitWarning
			||state == MenuState.StageStartChallenge)
		{
			return true;
		}
		return false;
	}
		
	public void SwitchState(MenuState state)
	{
		// Switching to the current state does nothing, so the stack is not cleared either.
		if (currentState == state)
			return;
		// Hide current menu
		if (currentState != MenuState.Init)
		{		
			HideMenu();
		}	
		Utils.DebugLog(string.Format("UI.SwitchState: {0} -> {1}", currentState.ToString(), state.ToString()));
		
		// Enter new menu
		ChangeState(state);
		ShowMenu();
		
		// A full switch discards the popup history, so PopState cannot return to the screens that
		// were under it.
		menuStack.Clear();
	}
	
	/// <summary>
	/// The board is configured before the push, so it is already set when ShowMenu displays it.
	/// </summary>
	public void PushLeaderboards(Leaderboards.BoardType boardType, string stage, bool showBelow = false)
	{
		var boards = menus[MenuState.Leaderboards] as ScreenLeaderboards;
		boards.CurrentStage = stage;
		boards.BoardType = boardType;
		PushState(MenuState.Leaderboards, showBelow);
	}
	
	public void PushState(MenuState state)
	{
		PushState(state, false);
	}
	
	/// <summary>
	/// With showBelow false the current screen is hidden; otherwise it stays visible and is told it
	/// went to the background.
	/// </summary>
	public void PushState(MenuState state, bool showBelow)
	{		
		if (currentState != MenuState.Init && !showBelow)
		{
			HideMenu();
		}
		else
		{
			menus[currentState].PushedToBackground();
		}
		// Remembers the state underneath for PopState.
		menuStack.Push(currentState);
		
		// Enter new menu
		ChangeState(state);
		ShowMenu();		
	}
	
	public void PopState()
	{
		// Hide current menu
		HideMenu();
		
		// Show previous menu
		MenuState state = menuStack.Pop();
		
		// Re-entering the restored state runs ShowMenu on it again, even if it stayed visible
		// under the popup, and makes previousState the popup just closed.
		ChangeState(state);
		ShowMenu();
	}
	
	void ChangeState(MenuState next)
	{
		// Every screen change blocks Escape for a quarter second (see Update).
		pushEscTimer = 0.25f;		
		previousState = currentState;
		currentState = next;
	}
	
	public MenuState GetPreviousState()
	{
		return previousState;
	}
	
	public MenuState GetCurrentState()
	{
		return currentState;
	}
			
	void HideTransports()
	{
		transportCrash.SetActive(false);
		transportEnd.SetActive(false);
		transportPause.SetActive(false);
		transportClose.SetActive(false);
	}
	
	/// <summary>
	/// Target of every wired item's click message. Two button names are handled here for all menus;
	/// any other click goes to MenuButtons first and reaches the current menu only if MenuButtons
	/// returns false.
	/// </summary>
	public void OnItemClicked(tk2dUIItem menuItem)
	{	
		if (menuItem.name == "buttonContinue")
		{
			UnpauseGame();
		}
		else if (menuItem.name == "buttonMenuClose")
		{			
			if (IsPopUpScreen(currentState))
			{
				PopState();
			}
			else
			{
				// On a screen that is not an overlay, the close button returns to the Pause screen
				// during a pause and to the Crash screen otherwise.
				SwitchState(IsPaused ? MenuState.Pause : MenuState.Crash);
			}
		}
		else
		{
			if (!buttons.OnItemClicked(menuItem))
			{
				menus[currentState].OnItemClicked(menuItem);
			}
		}
	}	
	
	public void OnItemDown(tk2dUIItem menuItem)
	{
		// A pressed item with a sprite animator shows frame 1, and OnItemUp sets frame 0 again.
		tk2dSpriteAnimator theIcon = menuItem.GetComponentInChildren<tk2dSpriteAnimator>();
		if(theIcon != null)
		{
			theIcon.SetFrame(1);
		}
		if (!buttons.OnItemDown(menuItem))
		{
			menus[currentState].OnItemDown(menuItem);
		}
	}

	public void OnItemUp(tk2dUIItem menuItem)
	{
		tk2dSpriteAnimator theIcon = menuItem.GetComponentInChildren<tk2dSpriteAnimator>();
		if(theIcon != null)
		{
			theIcon.SetFrame(0);
		}				
		if (!buttons.OnItemUp(menuItem))
		{
			menus[currentState].OnItemUp(menuItem);
		}
	}	
	
	public void OnItemRelease(tk2dUIItem menuItem)
	{
		if (!buttons.OnItemRelease(menuItem))
		{
			menus[currentState].OnItemRelease(menuItem);
		}
	}
		
	/// <summary>
	/// Receives messages from the signal chain and picks the next screen by message type;
	/// MenuVisible and StageReset arrive here but change nothing.
	/// </summary>
	public void Listen<T>(T message)
	{
		if (message is MenuVisible)
		{
		}
		else if (message is PlaneCrashed)
		{
			SwitchState(MenuState.Crash);
		}
		else if (message is StageFinished)
		{
			var stageInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);
			
			var record = Statistics.Instance().GetStageRecord(StageManager.Instance.CurrentStage);
			// On a branded level, the wheel is shown when every coin was collected and the branded
			// bonus is not yet taken, e.g. 30 of 30 coins with no bonus; otherwise the normal end
			// screen is shown.
			if (stageInfo.isBrandedLevel)
			{				
				if ((record.coinsCollected == record.coins) && !(record.brandedBonusCollected))
				{
					// First finish 
					SwitchState(MenuState.WheelOfFortune);
				}
				else
				{
					// Normal finish
					SwitchState(MenuState.StageEnd);
				}
			}
			else
			{
				// On other levels, a run with a distance above zero ends normally; with zero
				// distance the wheel appears only when the stage has a treasure.
				if (Statistics.Instance().LastRecord.distance > 0)
				{
					SwitchState(MenuState.StageEnd);
				}
				else
				{
					if (stageInfo.Treasure == StageInfo.TreasureType.None)
					{
						SwitchState(MenuState.StageEnd);
					}
					else
					{
						// give wheel reward
						SwitchState(MenuState.WheelOfFortune);
					}
				}
				
			}	
		}
		else if (message is NewStageLoading)
		{
			// Starts the delay that Update waits out before StartGame.
			stageLoadingTime = Time.realtimeSinceStartup;
			SwitchState(MenuState.Loading);
			var camera = GameObject.Find("intro");
			if (camera != null)
			{
				// Overview camera is such as it must disappear immediately
				// as we show the background as loading screen.
				// It looks weird if it zooms in/out.
				Object.Destroy(camera, 0.1f);
			}
		}
		else if (message is NewStageLoaded)
		{		
			// Update starts the game once the delay has passed; a pause still active at this point
			// is lifted now.
			stageLoaded = true;
			if (IsPaused)
			{
				DoUnpause();
			}
		}
		else if (message is StageReset)
		{
		}
				
		else if (message is SettingsChanged)
		{
			// Applies a changed sound-effects setting the same way as Awake.
			if (!Settings.Instance().SfxEnabled)
			{
				audioManager.audio.volume = 0f;
			}
			else
			{
				audioManager.audio.volume = 1f;
			}
		}
		else if (message is StageRecordsLoaded)
		{
			// Pairs with FinishIntro: whichever of the two runs second, once StageOver is set,
			// shows the world map.
			stageRecordsLoaded = true;
			if (StageManager.Instance.StageOver)
			{				
				SwitchState(MenuState.WorldMap);
				// Overview should properly be destroyed if still extant.
				var camera = GameObject.Find("intro");
				if (camera != null)
					Object.Destroy(camera, 0.1f);
			}
		}
	}
}
