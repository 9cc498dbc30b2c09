/*
 * Builds every scene from code, registers each builder with Player under its scene name, then acts
 * for the player on what those builders made. Start resets Player, registers, loads the intro and
 * calls Player.Frame until UIController has left its intro and loading states. s_screens ties each
 * screen scene to its UIController.MenuState and MenuBase type. Register reads it to build
 * screens, and CurrentScreen reads it to find the live screen for the current state. Touchable,
 * Click, Buttons and Show look up their objects with FindObjectsOfType at each call, so they see
 * whatever scenes are loaded at that moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's scenes, built in code: the intro, Master, each screen scene of UIController's table,
/// the world map with four stages and each stage, with the objects, names and components that the
/// scripts look up. Also what the host does for the player: touch the screen, touch a button, show.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Registered to BuildIntro, and the first scene Start loads.
	/// </summary>
	public const string Intro = "Intro";

	/// <summary>
	/// Two normal stages, a boss stage and a challenge stage, in world-map order.
	/// </summary>
	public static readonly string[] Stages = { "Stage1", "Stage2", "Stage3", "Challenge00" };

	/// <summary>
	/// Each screen scene of UIController's table, with its state and its screen class.
	/// </summary>
	static readonly List<Screen> s_screens = new List<Screen>();

	/// <summary>
	/// One row of the screen table. It holds the scene name Register registers, the MenuState
	/// CurrentScreen matches, the exact MenuBase type it looks for, and the builder that fills the
	/// screen once BuildScreen has added that type.
	/// </summary>
	class Screen
	{
		public string scene;
		public UIController.MenuState state;
		public Type type;
		/// <summary>
		/// Null only for the world-map row. Register skips it and BuildWorldMap is registered under
		/// that scene name instead, while the row still lets CurrentScreen find the WorldMap.
		/// </summary>
		public Action<MenuBase> build;
	}

	/// <summary>
	/// Starts the game afresh as the player does: loads the intro and runs until the intro and the
	/// loading screen are over.
	/// </summary>
	public static void Start()
	{
		Player.Reset();
		Register();
		Player.LoadScene(Intro);
		// At most 1200 calls to Player.Frame, stopping as soon as Settled holds. If it never does,
		// Start returns all the same and commands are read from whatever state was reached.
		for (int i = 0; i < 20 * 60 && !Settled; i++)
		{
			Player.Frame();
		}
	}

	/// <summary>
	/// True once UIController exists, reports its menus loaded and shows a state other than Init,
	/// Intro or Loading. Mainmenu or WorldMap, for instance, both count as settled.
	/// </summary>
	static bool Settled
	{
		get
		{
			if (UIController.Instance == null || !UIController.Instance.MenusLoaded)
			{
				return false;
			}
			UIController.MenuState state = UIController.Instance.CurrentState;
			return state != UIController.MenuState.Init && state != UIController.MenuState.Intro && state != UIController.MenuState.Loading;
		}
	}

	public static void Register()
	{
		Player.RegisterScene(Intro, BuildIntro);
		Player.RegisterScene("Master", BuildMaster);
		// Emptied first, so a second Start, which calls Register again, doesn't leave each screen
		// in the table twice.
		s_screens.Clear();
		AddScreens();
		foreach (Screen screen in s_screens)
		{
			// A copy per row, so each registered lambda builds its own screen rather than sharing
			// the loop variable.
			Screen s = screen;
			if (s.build != null)
			{
				Player.RegisterScene(s.scene, () => BuildScreen(s));
			}
		}
		// The world map's scene gets BuildWorldMap, which adds hangar parameters and hangars
		// beyond what BuildScreen makes.
		Player.RegisterScene("ScreenWorldMap", BuildWorldMap);
		for (int i = 0; i < Stages.Length; i++)
		{
			// Copied because a for loop's variable is shared. Without the copy, every lambda would
			// see i equal to Stages.Length when it runs and index past the array.
			int index = i;
			Player.RegisterScene(Stages[i], () => BuildStage(index));
		}
	}

	// --- What the host does for the player ---

	public static void Touch(bool held)
	{
		// Down or up, the touch is set at the middle of the screen: half its width and half its
		// height.
		Player.SetTouch(held, new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f));
	}

	/// <summary>
	/// Touches the button of that name (as Buttons tells it) that the player can touch now, on the
	/// current screen first, in the next frame, which it runs. A screen that its press brings up
	/// covers it, so that touch clicks nothing.
	/// </summary>
	public static bool Click(string name)
	{
		// Touchable lists the current screen's buttons first. So when a name repeats, such as
		// buttonRestart or buttonClose on several screens, the current screen's button is the one
		// touched.
		foreach (tk2dUIItem item in Touchable())
		{
			if (Name(item) == name)
			{
				// The screen seen before the press. The condition given with the touch holds only
				// while CurrentScreen is still that screen, which is how a screen brought up by
				// the press covers it.
				MenuBase screen = CurrentScreen();
				tk2dUIManager.Instance.Touch(item, () => CurrentScreen() == screen);
				Player.Frame();
				// True means a button was found and touched, not that its touch changed anything.
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The buttons in sight whose touch area is on: those of the current screen, then those of the
	/// screens shown below it, then the shared ones outside the screens (the menu buttons, the
	/// transports and the checkpoint offer while it shows).
	/// </summary>
	static List<tk2dUIItem> Touchable()
	{
		List<tk2dUIItem> items = new List<tk2dUIItem>();
		MenuBase current = CurrentScreen();
		foreach (tk2dUIItem item in UnityEngine.Object.FindObjectsOfType<tk2dUIItem>())
		{
			// The nearest screen and checkpoint offer above the item, the item itself included. A
			// button under neither, such as the menu buttons, counts as in sight.
			MenuBase screen = Above<MenuBase>(item.transform);
			IngameShop shop = Above<IngameShop>(item.transform);
			// Under a screen, sight follows whether that screen's Camera object is active in the
			// hierarchy. Otherwise an item is hidden only inside a checkpoint offer that isn't
			// visible.
			bool inSight = screen != null ? screen.Camera.activeInHierarchy : shop == null || shop.isVisible();
			// An item without a collider is kept; one whose collider is disabled is left out.
			if (inSight && (item.collider == null || item.collider.enabled))
			{
				// Current-screen items go to the front, each inserted at index 0, so among
				// themselves they come in the reverse of the order FindObjectsOfType gave. All
				// others are appended.
				items.Insert(screen != null && screen == current ? 0 : items.Count, item);
			}
		}
		return items;
	}

	static T Above<T>(Transform t) where T : Component
	{
		// Starts at t itself and climbs parent by parent. Returns null when no object up to the
		// root has a T.
		for (; t != null; t = t.parent)
		{
			if (t.GetComponent<T>() != null)
			{
				return t.GetComponent<T>();
			}
		}
		return null;
	}

	/// <summary>
	/// The names of the buttons the player can touch now.
	/// </summary>
	public static string Buttons()
	{
		List<string> names = new List<string>();
		foreach (tk2dUIItem item in Touchable())
		{
			// Names repeat, as buttonRetry and buttonPowerUps do under both transports, so each is
			// listed once, at its first place in Touchable's order.
			if (!names.Contains(Name(item)))
			{
				names.Add(Name(item));
			}
		}
		return "buttons: " + string.Join(", ", names.ToArray());
	}

	/// <summary>
	/// A button's name; the stats screen's achievement rows, all of one name, add their achievement's.
	/// </summary>
	static string Name(tk2dUIItem item)
	{
		AchievementItem row = item.GetComponent<AchievementItem>();
		// Gives "name ID" for a row, so Click must be given the whole string. Program passes the
		// rest of the input line, spaces included, as the name.
		return row != null ? item.name + " " + row.AchievementID() : item.name;
	}

	public static MenuBase CurrentScreen()
	{
		if (UIController.Instance == null)
		{
			return null;
		}
		foreach (Screen s in s_screens)
		{
			// Rows are checked in table order, and the first loaded MenuBase of exactly that row's
			// type is returned. The result is null when the state has no row, such as Init, or
			// when the screen's scene isn't loaded.
			if (s.state == UIController.Instance.CurrentState)
			{
				foreach (MenuBase menu in UnityEngine.Object.FindObjectsOfType<MenuBase>())
				{
					// Exact type, not assignability. ScreenStageStart converts to
					// ScreenStageStartBoss, so an is-test would let the boss row match a
					// ScreenStageStart screen.
					if (menu.GetType() == s.type)
					{
						return menu;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The current state, the texts shown on the current screen and what its sprites tell (the stars
	/// given, the music and sound on or off), the total of stars, the buttons, the badges that are on,
	/// the achievement notification while it plays.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		if (UIController.Instance == null)
		{
			// Before UIController exists nothing else can be read, so only this line comes back.
			return "starting\n";
		}
		text.AppendLine("state: " + UIController.Instance.CurrentState);
		MenuBase screen = CurrentScreen();
		if (screen != null)
		{
			foreach (TextMesh mesh in screen.GetComponentsInChildren<TextMesh>())
			{
				// Empty texts and those whose renderer is off are left out. A text's line breaks
				// become spaces, so each text stays on one output line.
				if (mesh.text.Length > 0 && (mesh.renderer == null || mesh.renderer.enabled))
				{
					text.AppendLine("  " + mesh.name + ": " + mesh.text.Replace("\n", " "));
				}
			}
			ScreenStageFinished finished = screen as ScreenStageFinished;
			if (finished != null)
			{
				int stars = 0;
				foreach (tk2dSpriteAnimator star in new tk2dSpriteAnimator[] { finished.animStar1, finished.animStar2, finished.animStar3 })
				{
					// A star counts as given once its animator has left frame 0, so the three
					// animators give a count from 0 to 3.
					stars += star.CurrentFrame > 0 ? 1 : 0;
				}
				text.AppendLine("  stars: " + stars);
			}
			ScreenSettings settings = screen as ScreenSettings;
			if (settings != null)
			{
				// Frame 0 is a button's on, frame 2 its off.
				text.AppendLine(string.Format("  music: {0}, sound: {1}", settings.musicButton.CurrentFrame == 0 ? "on" : "off", settings.sfxButton.CurrentFrame == 0 ? "on" : "off"));
			}
		}
		// The total of stars shows where it was built and hides above it.
		StarsUI total = UnityEngine.Object.FindObjectOfType<StarsUI>();
		if (total != null && total.transform.localPosition.y == 0f)
		{
			text.AppendLine("  textTotalStars: " + total.textTotalStars.GetValue());
		}
		text.AppendLine("  " + Buttons());
		List<string> badges = new List<string>();
		foreach (Notify badge in UnityEngine.Object.FindObjectsOfType<Notify>())
		{
			if (badge.GetComponent<SpriteRenderer>().enabled)
			{
				// Named by the badge's parent, since Badge puts each on a child named badge. That
				// gives buttonStats or buttonStore for the menu's badges and ScreenStore for the
				// shop screen's.
				badges.Add(badge.transform.parent.name);
			}
		}
		if (badges.Count > 0)
		{
			text.AppendLine("  badges: " + string.Join(", ", badges.ToArray()));
		}
		AchievementNotification notification = UnityEngine.Object.FindObjectOfType<AchievementNotification>();
		if (notification != null && notification.trophy.Playing)
		{
			text.AppendLine("  AchievementNotification: playing");
		}
		if (PlayerData.Instance != null)
		{
			text.AppendLine(string.Format("coins: {0}, bolts: {1}", PlayerData.Instance.CoinCount, PlayerData.Instance.PowerUpCount));
		}
		UIController.MenuState state = UIController.Instance.CurrentState;
		if (state == UIController.MenuState.Ingame || state == UIController.MenuState.Crash)
		{
			Transform plane = UIController.Instance.PlaneObj.transform;
			// eulerAngles.z runs from 0 to 360, and angles above 180 are shifted down. So 350
			// reads as -10, and with the nose toward +x a nose-down tilt shows negative. The
			// result is rounded to whole degrees.
			float angle = plane.eulerAngles.z > 180f ? plane.eulerAngles.z - 360f : plane.eulerAngles.z;
			// Invariant culture keeps a point as the decimal sign whatever the system's culture.
			text.AppendLine(string.Format(CultureInfo.InvariantCulture, "plane: x {0:0.0}, y {1:0.0}, angle {2}", plane.position.x, plane.position.y, (int)Math.Round(angle)));
		}
		return text.ToString();
	}

	// --- Building blocks ---

	static GameObject Obj(string name, Transform parent)
	{
		return Obj(name, parent, Vector3.zero);
	}

	static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// SetParent with false keeps the new object's local values, and the position is then
			// set as local. With no parent, the object sits at the scene root and localPosition is
			// its world position.
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = localPosition;
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// A touchable button: its touch area, its sound and its icon, an animated sprite on a child.
	/// </summary>
	static tk2dUIItem Button(string name, Transform parent)
	{
		// The BoxCollider is the collider Touchable checks through item.collider. The animator
		// sits on the icon child, where Icon finds it.
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<AudioSource>();
		GameObject icon = Obj("icon", go.transform);
		icon.AddComponent<MeshRenderer>();
		icon.AddComponent<tk2dSprite>();
		icon.AddComponent<tk2dSpriteAnimator>();
		return go.AddComponent<tk2dUIItem>();
	}

	static tk2dSpriteAnimator Icon(tk2dUIItem button)
	{
		// GetComponentInChildren looks at the button first, then its children. Button puts its
		// animator on the icon child, so this returns that icon.
		return button.GetComponentInChildren<tk2dSpriteAnimator>();
	}

	static TextMesh Text(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	static T Sprite<T>(string name, Transform parent) where T : Component
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Items that the scene routes to an object of its own rather than through the UIController.
	/// </summary>
	static void Route(tk2dUIItem item, GameObject target)
	{
		// Clicks, downs, ups and releases then go as messages with these method names to target:
		// the Master root, the checkpoint offer or the world map.
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = "OnItemClicked";
		item.SendMessageOnDownMethodName = "OnItemDown";
		item.SendMessageOnUpMethodName = "OnItemUp";
		item.SendMessageOnReleaseMethodName = "OnItemRelease";
	}

	static NumberText Number(string name, Transform parent, int digits)
	{
		GameObject go = Obj(name, parent);
		NumberText number = go.AddComponent<NumberText>();
		// Its root is a digit animator on a child. Callers give 4 digits for the totals and 3 for
		// the wheel's counts.
		number.root = Sprite<tk2dSpriteAnimator>("digit", go.transform).gameObject;
		number.maxDigits = digits;
		return number;
	}

	/// <summary>
	/// A badge that shows when something waits for the player: free coins, an achievement's reward.
	/// </summary>
	static void Badge(Transform parent, Notify.NotifyType type)
	{
		GameObject go = Obj("badge", parent);
		go.AddComponent<SpriteRenderer>();
		// Show reports a badge by its parent's name while its SpriteRenderer is enabled.
		go.AddComponent<Notify>().type = type;
	}

	// --- The intro and Master ---

	static void BuildIntro()
	{
		GameObject intro = Obj("intro", null);
		intro.AddComponent<Camera>();
		// ConfigInitializer sits at the scene root and gets the camera object as its intro parent.
		ConfigInitializer config = Obj("ConfigInitializer", null).AddComponent<ConfigInitializer>();
		config.introParent = intro;
	}

	static void BuildMaster()
	{
		GameObject root = Obj("ROOT", null);
		// The main camera sits at z -20, its Camera goes to FlyController, and the sky objects
		// below are its children.
		GameObject camera = Obj("MainCamera", root.transform, new Vector3(0f, 0f, -20f));
		Camera mainCamera = camera.AddComponent<Camera>();
		foreach (string sky in new string[] { "back", "Sky0", "Sky1", "Sky2" })
		{
			Obj(sky, camera.transform).AddComponent<MeshRenderer>();
		}
		GameObject rubberPlane = Obj("rubberPlane", root.transform);
		rubberPlane.AddComponent<AudioSource>();
		// One child per power-up level, named 1 up to MAX_LEVEL, each with a SpriteRenderer.
		for (int i = 1; i <= PowerUpManager.MAX_LEVEL; i++)
		{
			Obj(i.ToString(), rubberPlane.transform).AddComponent<SpriteRenderer>();
		}

		root.AddComponent<AudioSource>();
		root.AddComponent<tk2dUIAudioManager>();
		root.AddComponent<SignalRoot>();
		root.AddComponent<Settings>();
		root.AddComponent<BackgroundMusic>();
		root.AddComponent<StageManager>();
		Statistics statistics = root.AddComponent<Statistics>();
		// Analytics counts the launch's session at its start, before PlayerData's loaded balance goes out.
		root.AddComponent<Analytics>();
		root.AddComponent<PlayerData>();
		root.AddComponent<Coins>();
		PowerUpManager powerUps = root.AddComponent<PowerUpManager>();
		// One PowerUpData per PowerUpType value, in enum order, with only its type set.
		powerUps.PowerUpDatas = new List<PowerUpData>();
		foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType)))
		{
			PowerUpData data = new PowerUpData();
			data.type = type;
			powerUps.PowerUpDatas.Add(data);
		}
		AchievementManager achievements = root.AddComponent<AchievementManager>();
		achievements.AchievementPrefab = (GameObject)Resources.Load("AchievementItem");
		achievements.AchievementGroup1 = (GameObject)Resources.Load("AchievementGroup");
		// Both group fields point at the one loaded AchievementGroup resource.
		achievements.AchievementGroup3 = achievements.AchievementGroup1;
		root.AddComponent<Leaderboards>();
		root.AddComponent<SocialLeaderboard>();
		root.AddComponent<SocialSharing>();
		root.AddComponent<CoinRegenerator>();
		root.AddComponent<NotifyManager>();
		root.AddComponent<Notifications>();
		root.AddComponent<Apprater>();
		UIController ui = root.AddComponent<UIController>();

		GameObject buttons = Obj("MenuButtons", root.transform);
		MenuButtons menuButtons = buttons.AddComponent<MenuButtons>();
		// The four menu buttons are kept on MenuButtons, and the stats and store buttons each
		// carry a badge.
		menuButtons.buttonLoad = Button("buttonLoad", buttons.transform);
		menuButtons.buttonSettings = Button("buttonSettings", buttons.transform);
		menuButtons.buttonStats = Button("buttonStats", buttons.transform);
		Badge(menuButtons.buttonStats.transform, Notify.NotifyType.MenuAchievementReady);
		menuButtons.buttonShop = Button("buttonStore", buttons.transform);
		Badge(menuButtons.buttonShop.transform, Notify.NotifyType.MenuRegenReady);
		// includeInactive is true, so every menu button is routed to the root whether or not it is
		// active.
		foreach (tk2dUIItem item in buttons.GetComponentsInChildren<tk2dUIItem>(true))
		{
			Route(item, root);
		}
		ui.menuButtons = buttons;
		// The offer sits under the camera. The transports' power-up buttons and FlyController all
		// share this one offer.
		IngameShop shop = BuildIngameShop(camera.transform);
		// The crash and pause screens' shared buttons: the current screen handles their touches.
		ui.transportCrash = Obj("transportCrash", root.transform);
		ui.transportPause = Obj("transportPause", root.transform);
		// Both transports get a buttonRetry and a buttonPowerUps of the same names; Buttons lists
		// each name once.
		foreach (GameObject go in new GameObject[] { ui.transportCrash, ui.transportPause })
		{
			RetryButton(Button("buttonRetry", go.transform));
			tk2dUIItem powerUpsButton = Button("buttonPowerUps", go.transform);
			PowerUpButton powerUpButton = powerUpsButton.gameObject.AddComponent<PowerUpButton>();
			powerUpButton.item = powerUpsButton.GetComponentInChildren<Renderer>();
			powerUpButton.m_ingameShop = shop;
		}
		// The way back to the game from a menu opened in pause.
		GameObject pauseButton = Obj("PauseButton", root.transform);
		tk2dUIItem buttonContinue = Button("buttonContinue", pauseButton.transform);
		Route(buttonContinue, root);
		// PauseButton holds the continue button's object, and the button itself is routed to the
		// root like the menu buttons.
		pauseButton.AddComponent<PauseButton>().pauseButton = buttonContinue.gameObject;
		ui.transportEnd = Obj("transportEnd", root.transform);
		ui.transportClose = Obj("transportClose", root.transform);
		Button("buttonMenuClose", ui.transportClose.transform);
		// Routes the buttons that sit directly under a transport and have no target yet: retry,
		// power-ups and menu close. The offer's and the menu's buttons have other parents or a
		// target already, and keep theirs.
		foreach (tk2dUIItem item in root.GetComponentsInChildren<tk2dUIItem>(true))
		{
			if (item.sendMessageTarget == null && item.transform.parent.name.StartsWith("transport"))
			{
				Route(item, root);
			}
		}

		GameObject notification = Obj("AchievementNotification", root.transform);
		notification.AddComponent<AudioSource>();
		// Show reads trophy.Playing to report the notification.
		notification.AddComponent<AchievementNotification>().trophy = Sprite<tk2dUISpriteAnimator>("trophy", notification.transform);

		GameObject coinsPanel = Obj("CoinsUI", root.transform);
		coinsPanel.AddComponent<AudioSource>();
		CoinsUI coins = coinsPanel.AddComponent<CoinsUI>();
		coins.textTotalCoins = Number("textTotalCoins", coins.transform, 4);
		coins.textTotalBolts = Number("textTotalBolts", coins.transform, 4);
		coins.upcomingCoins = Sprite<tk2dSpriteAnimator>("upcomingCoins", coins.transform).gameObject;
		coins.textChangedCoins = Text("textChangedCoins", coins.transform).gameObject;

		GameObject starsPanel = Obj("StarsUI", root.transform);
		starsPanel.AddComponent<StarsUI>().textTotalStars = Number("textTotalStars", starsPanel.transform, 4);

		// Placed at y 50 and z -5. UIController and Statistics get this same object, and its body
		// has gravityScale 0.
		GameObject plane = Obj("Cplane", root.transform, new Vector3(0f, 50f, -5f));
		ui.PlaneObj = plane;
		statistics.Plane = plane;
		statistics.MedalPercentages = new int[3];
		plane.AddComponent<AudioSource>();
		Rigidbody2D body = plane.AddComponent<Rigidbody2D>();
		body.gravityScale = 0f;
		// The size and angular drag that SlowMotionPowerUp gives back to the plane.
		body.angularDrag = 4f;
		plane.AddComponent<BoxCollider2D>().size = new Vector2(1.42f, 0.53f);
		FlyController fly = plane.AddComponent<FlyController>();
		fly.mainCamera = mainCamera;
		fly.m_ingameShop = shop;
		// The motor pulls at the nose and the wing holds the plane from under its middle, so a held
		// motor pitches it up and a glide lets the nose drop.
		fly.MotorForcePosition = Obj("MotorForcePosition", plane.transform, new Vector3(0.5f, 0f, 0f));
		fly.wingLiftPosition = Obj("wingLiftPosition", plane.transform, new Vector3(0f, -0.2f, 0f));
		fly.airplanerotate = Obj("airplanerotate", plane.transform);
		foreach (string angle in new string[] { "0", "45", "90", "135", "180", "225", "270", "315" })
		{
			GameObject sprite = Obj("airplane_" + angle, fly.airplanerotate.transform);
			sprite.AddComponent<SpriteRenderer>();
			// Each sprite is assigned by reflection to FlyController's public field of the same
			// name, airplane_0 to airplane_315. If a field of that name is missing, GetField
			// returns null and this call throws, stopping the build.
			typeof(FlyController).GetField("airplane_" + angle).SetValue(fly, sprite);
		}
		fly.propeller = Sprite<tk2dSpriteAnimator>("propeller", fly.airplanerotate.transform).gameObject;
		fly.rubberPlaneHitEffect = (GameObject)Resources.Load("RubberPlaneHitEffect");

		// Last, so that Master's scripts update before a touch of the same frame and see what it
		// starts (a stage load) in the next, as they expect.
		Add<tk2dUIManager>("tk2dUIManager", root.transform);
	}

	/// <summary>
	/// The offer of a paid checkpoint, hidden above its place until a checkpoint opens it. Its
	/// buttons are its own.
	/// </summary>
	static IngameShop BuildIngameShop(Transform parent)
	{
		GameObject go = Obj("IngameShop", parent);
		go.AddComponent<AudioSource>();
		IngameShop shop = go.AddComponent<IngameShop>();
		tk2dUIItem yes = Button("buttonYes", go.transform);
		// _yesButton takes the button's object, while _addButton takes the watch-ad button's icon
		// animator.
		shop._yesButton = yes.gameObject;
		yes.gameObject.AddComponent<tk2dUISoundItem>();
		tk2dUIItem ad = Button("buttonWatchAd", go.transform);
		shop._addButton = Icon(ad);
		shop._shopBranding = Obj("shopBranding", go.transform);
		// All four buttons, the branded one included, send their messages to the offer's own
		// object, not to the Master root.
		foreach (tk2dUIItem item in new tk2dUIItem[] { yes, ad, Button("buttonNo", go.transform), Button("IngameShopBrandedBtn", shop._shopBranding.transform) })
		{
			Route(item, go);
		}
		return shop;
	}

	// --- The screens ---

	static void AddScreen<T>(string scene, UIController.MenuState state, Action<T> build) where T : MenuBase
	{
		// The typed builder is wrapped so the table can hold it as an Action of MenuBase. The cast
		// holds because BuildScreen adds a component of typeof(T).
		s_screens.Add(new Screen { scene = scene, state = state, type = typeof(T), build = m => build((T)m) });
	}

	static void BuildScreen(Screen screen)
	{
		// The root is named after the scene and carries the screen's component, and its child
		// named Camera is the object whose activeness Touchable reads. The row's builder then adds
		// the screen's buttons and fields.
		GameObject root = Obj(screen.scene, null);
		MenuBase menu = (MenuBase)root.AddComponent(screen.type);
		menu.Camera = Obj("Camera", root.transform);
		menu.Camera.AddComponent<Camera>();
		screen.build(menu);
	}

	static tk2dUIItem[] Buttons(MenuBase screen, params string[] names)
	{
		// Created and returned in the order named, so the callers' b[i] follows the name list.
		// Adding or removing a name shifts every index after it.
		tk2dUIItem[] items = new tk2dUIItem[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			items[i] = Button(names[i], screen.transform);
		}
		return items;
	}

	static void AddScreens()
	{
		// Rows with an empty builder, such as the intro, loading, reset and main-menu ones, get
		// only the component and its camera.
		AddScreen<ScreenIntro>("ScreenIntro", UIController.MenuState.Intro, s => { });
		AddScreen<ScreenLoading>("ScreenLoading", UIController.MenuState.Loading, s => { });
		// The world-map row has no builder; it serves CurrentScreen only.
		s_screens.Add(new Screen { scene = "ScreenWorldMap", state = UIController.MenuState.WorldMap, type = typeof(WorldMap) });
		AddScreen<ScreenCrash>("ScreenCrash", UIController.MenuState.Crash, s =>
		{
			// b[0] is buttonLevelStats and b[4] is brandedLink; the other three are in the scene
			// only to be touched.
			tk2dUIItem[] b = Buttons(s, "buttonLevelStats", "buttonRestart", "buttonShowMenu", "tapAgain", "brandedLink");
			s.starButton = b[0].gameObject;
			s.brandedLink = b[4].gameObject;
		});
		AddScreen<ScreenSettings>("ScreenSettings", UIController.MenuState.Settings, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonConnectFacebook", "buttonConnectGoogle", "buttonCredits", "buttonDebugMaxStars", "buttonDebugOpenLevels",
				"buttonDisconnectFacebook", "buttonDisconnectGoogle", "buttonLang", "buttonMusic", "buttonReset", "buttonSfx", "textEula", "textOss", "textPrivacy", "buttonDebug");
			// Indices follow the fifteen names. b[8] buttonMusic and b[10] buttonSfx give the
			// animators whose frames Show reads, and b[14] buttonDebug gives the debug icon.
			s.socialButtonConnect = Icon(b[0]);
			s.googleConnect = b[1].gameObject;
			s.debugMaxStars = b[3].gameObject;
			s.debugOpenLevels = b[4].gameObject;
			s.socialButtonDisconnect = Icon(b[5]);
			s.googleDisconnect = b[6].gameObject;
			s.musicButton = Icon(b[8]);
			s.sfxButton = Icon(b[10]);
			s.debugButton = Icon(b[14]);
			// The language sprite is a SpriteRenderer on the buttonLang object itself, not on its
			// icon child.
			s.languageSprite = b[7].gameObject.AddComponent<SpriteRenderer>();
		});
		AddScreen<ScreenRestartWarning>("ScreenRestartWarning", UIController.MenuState.RestartWarning, s => Buttons(s, "buttonResetYes", "buttonResetNo"));
		AddScreen<ScreenStageFinished>("ScreenStageFinished", UIController.MenuState.StageEnd, s =>
		{
			Buttons(s, "buttonLeaderboards", "buttonNextLevel", "buttonRestart");
			s.animStar1 = Star("animStar1", s.transform);
			s.animStar2 = Star("animStar2", s.transform);
			s.animStar3 = Star("animStar3", s.transform);
		});
		AddScreen<ScreenPause>("ScreenPause", UIController.MenuState.Pause, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonCheatSkipStage", "buttonLevelStats", "buttonPause", "buttonRestart", "tapAgain");
			s.skipStage = b[0].gameObject;
			s.starButton = b[1].gameObject;
			s.playButton = b[2];
			// levelProgressEnd sits 10 units right of the pause screen's root.
			s.levelProgressEnd = Obj("levelProgressEnd", s.transform, new Vector3(10f, 0f, 0f));
		});
		AddScreen<ScreenStats>("ScreenStats", UIController.MenuState.Stats, s =>
		{
			Buttons(s, "buttonClose", "buttonGCPlay", "buttonHighscoresGCPlay");
			// Achievement rows go into the content object of a scroll area.
			s.achievementContainer = ScrollArea("achievements", s.transform).contentContainer;
		});
		AddScreen<ScreenIngame>("ScreenIngame", UIController.MenuState.Ingame, s => Buttons(s, "buttonPausing"));
		AddScreen<ScreenReset>("ScreenReset", UIController.MenuState.Reset, s => { });
		AddScreen<ScreenMainmenu>("ScreenMainmenu", UIController.MenuState.Mainmenu, s => { });
		AddScreen<ScreenPopUp>("ScreenPopUp", UIController.MenuState.PopUp, s => Buttons(s, "buttonClose"));
		AddScreen<ScreenStageStart>("ScreenStageStart", UIController.MenuState.StageStart, BuildStageStart);
		AddScreen<ScreenStageStartBoss>("ScreenStageStartBoss", UIController.MenuState.StageStartBoss, BuildStageStart);
		AddScreen<ScreenStageStartChallenge>("ScreenStageStartChallenge", UIController.MenuState.StageStartChallenge, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonFly", "buttonHighscores", "buttonHighscoresGCPlay", "buttonClose");
			s.flyButton = b[0].gameObject;
			s.highscoreButton = b[1].gameObject;
		});
		AddScreen<ScreenPopupShopIngame>("ScreenIngamePopupShop", UIController.MenuState.PopupShopIngame, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonBuy1", "buttonBuy2", "buttonBuy3", "buttonBuy4", "buttonBuy5", "buttonBuy6", "buttonBuyDisabled", "buttonCollectGainedCoinsDisabled", "buttonClose", "buttonCollectGainedCoins");
			// Only the first six buttons give icon animators. Of the rest, b[6] and b[9] are kept,
			// and b[7] and b[8] are there only to be touched.
			s._buyItem1Animator = Icon(b[0]);
			s._buyItem2Animator = Icon(b[1]);
			s._buyItem3Animator = Icon(b[2]);
			s._buyItem4Animator = Icon(b[3]);
			s._buyItem5Animator = Icon(b[4]);
			s._buyItem6Animator = Icon(b[5]);
			s._buyDisabledButton = b[6].gameObject;
			s._collectCoinsButton = b[9].gameObject;
		});
		AddScreen<ScreenLeaderboards>("ScreenLeaderboards", UIController.MenuState.Leaderboards, s =>
		{
			Buttons(s, "box_alphabg", "buttonConnectFB");
			s.inviteFacebook = Button("buttonInviteFB", s.transform).gameObject;
			s.scrollable = ScrollArea("scrollable", s.transform);
			s.container = s.scrollable.contentContainer;
			// One loaded LeaderboardRow resource is used for all five row kinds.
			UnityEngine.Object row = Resources.Load("LeaderboardRow");
			s.leaderboardPrefabFriendsOdd = row;
			s.leaderboardPrefabFriendsEven = row;
			s.leaderboardPrefabGlobalOdd = row;
			s.leaderboardPrefabGlobalEven = row;
			s.leaderboardPrefabPlayer = row;
		});
		AddScreen<ScreenPowerUps>("ScreenPowerUps", UIController.MenuState.PowerUps, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonActivateCoins", "buttonActivateEndurance", "buttonActivateSteering", "buttonHelp", "buttonPause");
			// Each activate button gets a level display for its power-up type: coins, rubber plane
			// and slow motion.
			PowerUpLevel(b[0], PowerUpType.Coins);
			PowerUpLevel(b[1], PowerUpType.RubberPlane);
			PowerUpLevel(b[2], PowerUpType.SlowMotion);
		});
		AddScreen<ScreenFlightControl>("ScreenFlightControl", UIController.MenuState.FlightControl, s => Buttons(s, "buttonBuyYes", "buttonClose"));
		AddScreen<ScreenWheelOfFortune>("ScreenPopUpWheelOfFortune", UIController.MenuState.WheelOfFortune, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonOpen", "buttonOkay");
			s.openButton = b[0].gameObject;
			s.okButton = b[1].gameObject;
			s.coinCount = Number("coinCount", s.transform, 3);
			s.boltCount = Number("boltCount", s.transform, 3);
			s.openEffect = Obj("openEffect", s.transform);
			s.openEffect.AddComponent<Animator>();
			s.SymbolSprites = new ScreenWheelOfFortune.TreasureData[Enum.GetValues(typeof(StageInfo.TreasureType)).Length];
			for (int i = 0; i < s.SymbolSprites.Length; i++)
			{
				// Value i gives 5·i coins and 2·i bolts, so index 2 holds 10 coins and 4 bolts.
				// The table is indexed by each TreasureType's number.
				s.SymbolSprites[i] = new ScreenWheelOfFortune.TreasureData { coinPrize = 5 * i, boltPrize = 2 * i };
			}
			// The cat is the prize of neither coins nor bolts.
			s.SymbolSprites[(int)StageInfo.TreasureType.Cat] = new ScreenWheelOfFortune.TreasureData();
			s.catPrize = Obj("catPrize", s.transform);
			s.catPrize.AddComponent<AudioSource>();
		});
		AddScreen<ScreenPopUpLanguage>("ScreenPopUpLanguage", UIController.MenuState.PopUpLanguage, s =>
		{
			tk2dUIItem language = Button("language", s.transform);
			language.gameObject.AddComponent<SpriteRenderer>();
			s.langButton = language.gameObject;
		});
		AddScreen<ScreenPowerUpsUnlocked>("ScreenPowerUpsUnlocked", UIController.MenuState.PowerUpsUnlocked, s =>
		{
			s.gameObject.AddComponent<AudioSource>();
			Buttons(s, "buttonMods");
		});
		AddScreen<ScreenCredits>("ScreenCredits", UIController.MenuState.Credits, s =>
		{
			Buttons(s, "buttonClose");
			// The credits plane travels between x -12 and x 12. FadeQuad is made at the scene
			// root, outside the screen.
			s.plane = Sprite<tk2dSprite>("plane", s.transform).gameObject;
			s.scrollSpeed = 0.05f;
			s.textScrollSpeed = 0.02f;
			s.planeSpeed = 0.25f;
			s.planeLeft = new Vector3(-12f, 0f, 0f);
			s.planeRight = new Vector3(12f, 0f, 0f);
			Obj("FadeQuad", null).AddComponent<MeshRenderer>();
		});
		AddScreen<ScreenNoMoreRetries>("ScreenNoMoreRetries", UIController.MenuState.NoMoreRetries, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonBuyYes", "buttonClose", "buttonOkay");
			// Only buttonOkay is kept on the screen; the buy and close buttons are there only to
			// be touched.
			s.okayButton = b[2].gameObject;
		});
		AddScreen<ScreenIOS8Reward>("ScreenIOS8Reward", UIController.MenuState.IOS8Reward, s =>
		{
			// One video entry serves both the default list and the Android list.
			ScreenIOS8Reward.VideoAdd video = new ScreenIOS8Reward.VideoAdd { fileName = "reward_video.mp4", timeInSeconds = 15, clickURL = "http://www.example.com/" };
			s.VideoAdds = new List<ScreenIOS8Reward.VideoAdd> { video };
			s.VideoAddsAndroid = new List<ScreenIOS8Reward.VideoAdd> { video };
		});
		AddScreen<ScreenQuitWarning>("ScreenQuitWarning", UIController.MenuState.QuitWarning, s => Buttons(s, "buttonResetYes", "buttonResetNo"));
		AddScreen<ScreenShop>("ScreenStore", UIController.MenuState.Shop, s =>
		{
			tk2dUIItem[] b = Buttons(s, "buttonBuy1", "buttonBuy2", "buttonBuy3", "buttonBuy4", "buttonBuy5", "buttonBuy6", "buttonAdDisabled", "buttonBuyDisabled", "buttonClose", "buttonDebugCoins");
			s._buyItem1 = b[0].gameObject;
			s._buyItem2 = b[1].gameObject;
			s._buyItem3 = b[2].gameObject;
			s._buyItem4 = b[3].gameObject;
			s._buyItem5 = b[4].gameObject;
			s._buyItem6 = b[5].gameObject;
			s._buyItem1Animator = Icon(b[0]);
			s._buyItem2Animator = Icon(b[1]);
			s._buyItem3Animator = Icon(b[2]);
			s._buyItem4Animator = Icon(b[3]);
			s._buyItem5Animator = Icon(b[4]);
			s._buyItem6Animator = Icon(b[5]);
			s._adDisabledButton = b[6].gameObject;
			s._buyDisabledButton = b[7].gameObject;
			s.debugCoinsButton = b[9].gameObject;
			// The shop badge hangs on the screen root, so Show names it ScreenStore.
			Badge(s.transform, Notify.NotifyType.ShopRegenReady);
			s.gameObject.AddComponent<AudioSource>();
		});
	}

	/// <summary>
	/// Used for both the ScreenStageStart and the ScreenStageStartBoss rows. Passing it as a
	/// builder for ScreenStageStart compiles only because ScreenStageStart derives from
	/// ScreenStageStartBoss.
	/// </summary>
	static void BuildStageStart(ScreenStageStartBoss s)
	{
		tk2dUIItem[] b = Buttons(s, "buttonFly", "buttonHighscores", "buttonClose");
		s.flyButton = b[0].gameObject;
		s.highscoreButton = b[1].gameObject;
	}

	static tk2dSpriteAnimator Star(string name, Transform parent)
	{
		tk2dSpriteAnimator star = Sprite<tk2dSpriteAnimator>(name, parent);
		star.gameObject.AddComponent<AudioSource>();
		return star;
	}

	static void RetryButton(tk2dUIItem item)
	{
		RetryButton retry = item.gameObject.AddComponent<RetryButton>();
		retry.button = Icon(item);
	}

	static void PowerUpLevel(tk2dUIItem item, PowerUpType type)
	{
		// The level display is a child named level on the activate button. It gets the button's
		// icon animator and one sprite per level from 0 to MAX_LEVEL, so a MAX_LEVEL of 3 would
		// give four.
		GameObject go = Obj("level", item.transform);
		go.AddComponent<SpriteRenderer>();
		UIPowerUpLevel level = go.AddComponent<UIPowerUpLevel>();
		level.type = type;
		level.button = Icon(item);
		level.lvlSprites = new Sprite[PowerUpManager.MAX_LEVEL + 1];
		for (int i = 0; i < level.lvlSprites.Length; i++)
		{
			level.lvlSprites[i] = new Sprite();
		}
	}

	static tk2dUIScrollableArea ScrollArea(string name, Transform parent)
	{
		tk2dUIScrollableArea area = Add<tk2dUIScrollableArea>(name, parent);
		// The content is a child named content. VisibleAreaLength is 10 here, and BuildWorldMap
		// sets ContentLength 40 for the map.
		area.contentContainer = Obj("content", area.transform);
		area.VisibleAreaLength = 10f;
		return area;
	}

	// --- The world map ---

	/// <summary>
	/// The hangar parameters wake before the map, which loads the stages from its hangars.
	/// </summary>
	static void BuildWorldMap()
	{
		// Its sprite and animation fields are plain names. ContentParent is set to the map's
		// scroll content further down.
		HangarParameters parameters = Obj("HangarParameters", null).AddComponent<HangarParameters>();
		parameters._hangarTransitionAnimUnlocking = "HangarUnlocking";
		parameters._hangarTransitionAnimUnderConstruction = "HangarUnderConstruction";
		parameters._hangarLockedSprite = "Hangar_Locked";
		parameters._hangarUnderConstructionSprite = "Hangar_UnderConstruction";
		parameters._hangarUnlockedSprite = "Hangar_Unlocked";
		parameters._hangarChallengeSprite = "Hangar_Challenge";
		parameters._hangarBossSprite = "Hangar_Boss";
		GameObject root = Obj("ScreenWorldMap", null);
		WorldMap map = root.AddComponent<WorldMap>();
		map.Camera = Obj("Camera", root.transform);
		map.Camera.AddComponent<Camera>();
		tk2dUIScrollableArea area = ScrollArea("map", map.transform);
		// Content length is 40, while the hangars built below stand at y 0, 8 and 16 and the
		// challenge hangar at (6, 4).
		area.ContentLength = 40f;
		GameObject content = area.contentContainer;
		Cat cat = Obj("cat", content.transform).AddComponent<Cat>();
		// The cat's button sends its messages to the map's object.
		Route(Button("buttonCat", cat.transform), map.gameObject);
		Buttons(map, "buttonAvatar", "buttonConnectFacebook", "buttonInviteFB");

		parameters.ContentParent = content;

		FlightPath path = Add<FlightPath>("FlightPath", content.transform);
		// The plane marker has its own AudioSource and an animated sprite child that FlightPath
		// holds as Plane.
		path.PlaneMapObject = Obj("PlaneMarker", content.transform);
		path.PlaneMapObject.AddComponent<AudioSource>();
		path.Plane = Sprite<tk2dUISpriteAnimator>("sprite", path.PlaneMapObject.transform);

		// The hangars sit in a group of their own in the scrolled content, as the map's scroll reads.
		GameObject group = Obj("Hangars", content.transform);
		Hangar[] hangars = new Hangar[Stages.Length];
		for (int i = 0; i < Stages.Length; i++)
		{
			hangars[i] = Hangar(i, group.transform);
		}
		// Stage1 leads to Stage2 and Challenge00, and Stage2 leads to Stage3. The last two get
		// empty arrays rather than null.
		hangars[0].connectedHangars = new Hangar[] { hangars[1], hangars[3] };
		hangars[1].connectedHangars = new Hangar[] { hangars[2] };
		hangars[2].connectedHangars = new Hangar[0];
		hangars[3].connectedHangars = new Hangar[0];
	}

	static Hangar Hangar(int index, Transform parent)
	{
		StageInfo info = Info(index);
		// Named Hangar1 to Hangar4. Index 3, the challenge stage, stands aside at (6, 4), and the
		// others go up the map at y 0, 8 and 16.
		GameObject go = Obj("Hangar" + (index + 1), parent, index == 3 ? new Vector3(6f, 4f, 0f) : new Vector3(0f, 8f * index, 0f));
		go.AddComponent<MeshRenderer>();
		go.AddComponent<tk2dSprite>();
		Hangar hangar = go.AddComponent<Hangar>();
		hangar.StageInfo = info;
		hangar.BuildingtimeMinutes = 1;
		hangar.InfoBox = Obj("InfoBox", go.transform);
		Sprite<tk2dSprite>("InfoBox", hangar.InfoBox.transform);
		Text("time", hangar.InfoBox.transform);
		hangar.Stars = Sprite<tk2dSpriteAnimator>("Stars", go.transform);
		hangar.transitionAnim = Sprite<tk2dUISpriteAnimator>("transitionAnim", go.transform);
		hangar.transitionAnim.gameObject.AddComponent<AudioSource>();
		hangar.levelNameText = Text("levelNameText", go.transform);
		// The info box and the stars show once the hangar opens.
		hangar.InfoBox.SetActive(false);
		hangar.Stars.gameObject.SetActive(false);
		GameObject colliders = Obj("colliders", go.transform);
		colliders.AddComponent<BoxCollider>();
		// The colliders object starts inactive, along with the info box and the stars.
		colliders.SetActive(false);
		// The touchable button is a lowercase hangar1 to hangar4, separate from the hangar object
		// named Hangar1 to Hangar4.
		Button("hangar" + (index + 1), go.transform);
		return hangar;
	}

	// --- The stages ---

	static StageInfo Info(int index)
	{
		// Shared values come first: two crashes and a distance of 200 for a medal, three coins,
		// three checkpoints, and the index as difficulty. The switch then sets each stage's kind
		// by its place in Stages.
		StageInfo info = new StageInfo();
		info.SceneName = Stages[index];
		info.StageName = "STAGE_NAME_" + (index + 1);
		info.MedalCrashCount = 2;
		info.MedalDistance = 200;
		info.Difficulty = index;
		info.CoinsInStage = 3;
		info.CheckpointsInStage = 3;
		switch (index)
		{
			case 0:
				info.ThisIsFirstStage = true;
				info.WorldType = StageInfo.WORLD_TYPE.Welcome;
				break;
			case 1:
				info.WorldType = StageInfo.WORLD_TYPE.Grass;
				// Stage2's treasure is the cat, which the wheel of fortune's table leaves without
				// coins or bolts.
				info.Treasure = StageInfo.TreasureType.Cat;
				break;
			case 2:
				info.LevelType = StageType.Boss;
				info.WorldType = StageInfo.WORLD_TYPE.Winter;
				info.ThisIsLastStage = true;
				info.BossMedalLimit = 5;
				info.isBrandedLevel = true;
				info.UnderConstructionWhenUnlocking = true;
				info.VisibleStageId = "B";
				break;
			// Every index past 2 is a challenge stage with one checkpoint, matching BuildStage,
			// which gives it only the start pad.
			default:
				info.LevelType = StageType.Challenge;
				info.WorldType = StageInfo.WORLD_TYPE.Future;
				info.SpecialStage = true;
				info.VisibleStageId = "C";
				info.CheckpointsInStage = 1;
				break;
		}
		return info;
	}

	/// <summary>
	/// A stage along the x axis: ground with its top at 0, a checkpoint pad at the start, a paid one
	/// halfway and the last at x 120, coins and a bolt on the way of a low flight from the start.
	/// The challenge stage has only its start pad and is measured sideways.
	/// </summary>
	static void BuildStage(int index)
	{
		GameObject root = Obj(Stages[index], null);
		Obj("StartPoint", root.transform, new Vector3(0f, 1.6f, 0f));
		// A 400 by 2 box centered at (60, -1) has its top at 0 and reaches from x -140 to 260.
		Box("Ground", root.transform, new Vector3(60f, -1f, 0f), new Vector2(400f, 2f));
		// The first checkpoint stands at x 0 and costs nothing.
		Checkpoint(root.transform, 0, 0f, safezone.CheckpointType.First, 0);
		int coin = 0;
		foreach (Vector3 position in new Vector3[] { new Vector3(20f, 2.6f, 0f), new Vector3(25f, 2.9f, 0f), new Vector3(30f, 3.2f, 0f) })
		{
			// coin keeps counting into the bolt, so the stage holds CollectableCoin0 to
			// CollectableCoin2 and CollectableBolt3, numbered 0 to 3.
			Collectable(root.transform, "CollectableCoin", coin++, position, false);
		}
		Collectable(root.transform, "CollectableBolt", coin++, new Vector3(40f, 3.9f, 0f), true);
		// Info is rebuilt just for its type. A challenge stage returns here, with no end point,
		// later checkpoints or flight instructor.
		if (Info(index).LevelType == StageType.Challenge)
		{
			Obj("ChallengeMode", root.transform).AddComponent<ChallegeMode>().sideWays = true;
			return;
		}
		Obj("EndPoint", root.transform, new Vector3(120f, 1.6f, 0f));
		// The middle checkpoint at x 60 has price 1, so Checkpoint makes it payable; the last, at
		// 120, is free.
		Checkpoint(root.transform, 1, 60f, safezone.CheckpointType.Normal, 1);
		Checkpoint(root.transform, 2, 120f, safezone.CheckpointType.Last, 0);
		GameObject instructor = Obj("FlightInstructor", root.transform);
		instructor.AddComponent<MeshRenderer>();
		instructor.AddComponent<CurvySpline>();
		instructor.AddComponent<SplinePathMeshBuilder>();
		instructor.AddComponent<FlightInstructor>();
		// Only Stage2 gets the moving and trigger elements.
		if (index == 1)
		{
			BuildStageElements(root.transform);
		}
	}

	/// <summary>
	/// The second stage's elements: a tutorial pop-up and arrow at the start, rain, blocks that move
	/// between a start and an end trigger, a lift, a fan, a wind zone, a slow-down zone and a locked
	/// tile; the lift, the blocks and the fan stand where a flight goes.
	/// </summary>
	static void BuildStageElements(Transform root)
	{
		// Triggers are 2 wide and 20 tall, so one centered at y 10 covers from the ground up to y
		// 20.
		TutorialPopUpTrigger tutorial = Trigger("TutorialPopUp", root, new Vector3(8f, 10f, 0f)).AddComponent<TutorialPopUpTrigger>();
		tutorial.msgString = "TUTORIAL_LANDING";
		TutorialArrowFade arrow = Trigger("TutorialArrow", root, new Vector3(12f, 10f, 0f)).AddComponent<TutorialArrowFade>();
		arrow.arrowObj = Obj("arrow", arrow.transform);
		arrow.arrowObj.AddComponent<MeshRenderer>();
		GameObject rain = Trigger("Rain", root, new Vector3(45f, 10f, 0f));
		rain.AddComponent<AudioSource>();
		rain.AddComponent<RainSoundTrigget>();

		// The blocks' parent stands at (80, 3) with an amplitude of 4 on y and a duration of 2,
		// and one 1-by-1 block is its child.
		MovingElementParent blocks = Obj("MovingBlocks", root, new Vector3(80f, 3f, 0f)).AddComponent<MovingElementParent>();
		blocks.amplitude = new Vector3(0f, 4f, 0f);
		blocks.Duration = 2f;
		Box("block", blocks.transform, Vector3.zero, Vector2.one).AddComponent<MovableElement>();
		// Both triggers target the blocks' parent: the start trigger at x 70, before the blocks,
		// and the end trigger at x 100, after them.
		Trigger("StartTrigger", root, new Vector3(70f, 10f, 0f)).AddComponent<StartTrigger>().targetObject = blocks.gameObject;
		Trigger("EndTrigger", root, new Vector3(100f, 10f, 0f)).AddComponent<EndTrigger>().targetObject = blocks.gameObject;

		MovingElement lift = Box("Lift", root, new Vector3(50f, 3f, 0f), Vector2.one).AddComponent<MovingElement>();
		// LiftEnd is 5 above the lift, at (50, 8), and the lift loops with a time of 2.
		lift.endPoint = Obj("LiftEnd", root, new Vector3(50f, 8f, 0f));
		lift.animationtime = 2f;
		lift.looping = true;
		RotatingElement fan = Box("Fan", root, new Vector3(88f, 8f, 0f), new Vector2(3f, 0.5f)).AddComponent<RotatingElement>();
		fan.animationtime = 4f;
		Wind wind = Trigger("Wind", root, new Vector3(90f, 10f, 0f)).AddComponent<Wind>();
		wind.windDirection = 90f;
		wind.windForce = 30f;
		GameObject slow = Trigger("SlowDownZone", root, new Vector3(85f, 10f, 0f));
		// The slow-down zone is widened from the trigger's 2 by 20 to 20 by 20. Around (85, 10),
		// that covers x 75 to 95 and y 0 to 20.
		slow.GetComponent<BoxCollider2D>().size = new Vector2(20f, 20f);
		slow.AddComponent<SlowDownZone>();
		// The tag is set through the LockTile component, which sets it on the tile's object.
		Box("LockedTile", root, new Vector3(105f, 0.5f, 0f), Vector2.one).AddComponent<LockTile>().tag = "LockTile";
	}

	static GameObject Trigger(string name, Transform parent, Vector3 position)
	{
		GameObject go = Box(name, parent, position, new Vector2(2f, 20f));
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	static GameObject Box(string name, Transform parent, Vector3 position, Vector2 size)
	{
		GameObject go = Obj(name, parent, position);
		go.AddComponent<BoxCollider2D>().size = size;
		return go;
	}

	static safezone Checkpoint(Transform parent, int number, float x, safezone.CheckpointType type, int price)
	{
		// Named Checkpoint1 for number 0 and so on up, and the same name becomes CheckpointName.
		GameObject go = Obj("Checkpoint" + (number + 1), parent, new Vector3(x, 0f, 0f));
		safezone zone = go.AddComponent<safezone>();
		zone.m_type = type;
		zone.checkpointNumber = number;
		zone.CheckpointName = go.name;
		zone.Price = price;
		// Payable exactly when the price is above 0.
		zone.isPayable = price > 0;
		// The pad is a 10 by 2 box tagged safezone, centered on the checkpoint. It reaches from y
		// -1 to 1, so it stands 1 above the ground's top.
		Box("pad", go.transform, Vector3.zero, new Vector2(10f, 2f)).tag = "safezone";
		// StartPos stands 1.6 above the checkpoint, as StartPoint does above the stage's origin.
		Obj("StartPos", go.transform, new Vector3(0f, 1.6f, 0f));
		return zone;
	}

	static void Collectable(Transform parent, string name, int number, Vector3 position, bool bolt)
	{
		GameObject go = Obj(name + number, parent, position);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<AudioSource>();
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		// A trigger circle, so the plane passes through coins and bolts rather than bouncing off
		// them.
		circle.isTrigger = true;
		Collectables collectable = go.AddComponent<Collectables>();
		collectable.coinNumber = number;
		// isBolt tells the one bolt from the coins, while coinNumber counts across both.
		collectable.isBolt = bolt;
	}
}
