/*
 * Drives the settings screen. It covers audio toggles stored through Settings, links that are
 * reported as OpenLink signals and then opened, a full progress reset, debug unlocks, and
 * connect/disconnect buttons for SocialFriends and PlayService. ShowMenu refreshes every visible
 * state from those singletons. Listen refreshes the connect buttons again when social or login
 * messages arrive. The debug objects are hidden in Awake, and no code here shows them.
 */
using UnityEngine;
using RENROREX.Signals;

public class ScreenSettings : MenuBase, IChainListener
{
	private const string urlEula = "http://www.cytavik.com/eula";

	private const string urlPrivacy = "http://www.cytavik.com/privacy";

	private const string urlOss = "http://www.cytavik.com/oss";

	/// <summary>
	/// Unused.
	/// </summary>
	private const float fbButtonLocalY = -2.5f;

	public GameObject googleConnect;

	public GameObject googleDisconnect;

	public GameObject fbConnect;

	public GameObject fbDisconnect;

	public tk2dSpriteAnimator musicButton;

	public tk2dSpriteAnimator sfxButton;

	public tk2dSpriteAnimator audioButton;

	public tk2dSpriteAnimator debugButton;

	public tk2dSpriteAnimator socialButtonConnect;

	public tk2dSpriteAnimator socialButtonDisconnect;

	public TextMesh versionText;

	public TextMesh eulaText;

	public TextMesh privacyText;

	public TextMesh ossText;

	public SpriteRenderer languageSprite;
    public GameObject debugOpenLevels;
    public GameObject debugMaxStars;
	private BubbleSignal _signal;

    public override void Awake()
    {
        _signal = new BubbleSignal(transform);

	    ourState = UIController.MenuState.Settings;
		versionText.text = BundleVersion.GetVersion();
		
		// The debug objects are hidden only after base.Awake has run.
		base.Awake();
		
		debugMaxStars.SetActive(false);
	    debugOpenLevels.SetActive(false);
        debugButton.transform.parent.gameObject.SetActive(false);
    }

	public override void ShowMenu()
	{
		base.ShowMenu();
	    // Refreshes the frames without saving; saving happens only on a toggle.
	    SetAudioButtonStates(false);
		languageSprite.sprite = Localizer.Instance.CurrentLocaleImage;

        UpdateConnectButtons();

        // Marks the settings bar button as selected, then hides that button while the bar is
        // shown; HideMenu clears the selection.
        Buttons.SetButtonSelected("settings", true);
		Buttons.Show();
        Buttons.HideButton("settings");
	}

    private void UpdateConnectButtons()
    {
        // Social counts as connected only when the service is both available and connected. Each
        // pair of objects shows exactly one of its two buttons.
        var isConnected = SocialFriends.Instance.IsAvailable && SocialFriends.Instance.IsConnected;
		
        socialButtonConnect.transform.parent.gameObject.SetActive(!isConnected);
		socialButtonDisconnect.transform.parent.gameObject.SetActive(isConnected);

		googleConnect.SetActive(!PlayService.Instance.Authenticated);
		googleDisconnect.SetActive(PlayService.Instance.Authenticated);
    }

    private void SetAudioButtonStates(bool doSave)
    {
        // Frame 0 means on and frame 2 means off.
        musicButton.SetFrame(Settings.Instance().MusicEnabled ? 0 : 2);
        sfxButton.SetFrame(Settings.Instance().SfxEnabled ? 0 : 2);

        if (doSave)
        {
		    Settings.Instance().Save();
        }
    }

	public override void HideMenu()
	{
		base.HideMenu();
        Buttons.SetButtonSelected("settings", false);
		Buttons.Hide();
	}

	public override bool OnItemClicked(tk2dUIItem menuItem)
    {
        switch (menuItem.name)
        {
	        case "buttonCredits":
				Controller.PushState(UIController.MenuState.Credits);
		    return true;
		    case "buttonLang":
		        Controller.PushState(UIController.MenuState.PopUpLanguage, true);
			return true;
			case "textEula":
			    // Each link is reported through the signal before its URL is opened.
			    _signal.Dispatch(new OpenLink(urlEula, menuItem.name, "Cytavik eula"));
				Application.OpenURL(urlEula);
			return true;
			case "textPrivacy":
			    _signal.Dispatch(new OpenLink(urlPrivacy, menuItem.name, "Cytavik privacy"));
				Application.OpenURL(urlPrivacy);
			return true;
			case "textOss":
			    _signal.Dispatch(new OpenLink(urlOss, menuItem.name, "Cytavik OSS"));
				Application.OpenURL(urlOss);
			return true;
			case "buttonMusic":
				Settings.Instance().MusicEnabled = !Settings.Instance().MusicEnabled;
                SetAudioButtonStates(true);
			return true;
			case "buttonSfx":
				Settings.Instance().SfxEnabled = !Settings.Instance().SfxEnabled;
                SetAudioButtonStates(true);
			return true;
			case "buttonReset":
				// Clears every stored pref but the settings version before resetting stats and
				// unlocks; no confirmation is asked.
				HPlayerPrefs.DeleteAll();
				PlayerPrefs.SetInt("SETTINGS_VERSION", Settings.SETTINGS_VERSION);
				Statistics.Instance().ResetAllStats();
				StageManager.Instance.ResetUnlocks();
			return true;
			case "buttonDebugOpenLevels":
				StageManager.Instance.DebugUnlockAllStages();
			return true;
			case "buttonDebugMaxStars":
				Statistics.Instance().SetFullStars();
			return true;
			case "buttonConnectFacebook":
				// Connect does not refresh the buttons here; they change when Listen receives
				// SocialFriendsConnected.
				SocialFriends.Instance.Connect();
			return true;
			case "buttonDisconnectFacebook":
				SocialFriends.Instance.Disconnect();
			return true;
			case "buttonConnectGoogle":
				// No refresh follows sign-in here, unlike sign-out below, which updates the
				// buttons at once.
				PlayService.Instance.Authenticate();
			return true;
			case "buttonDisconnectGoogle":
				PlayService.Instance.Signout();
				UpdateConnectButtons();
			return true;
        }
        return false;
    }
	public void Listen<T>(T message)
	{
		if (message is SocialFriendsConnected || message is SocialFriendsDisconnected || message is GameCenterLoggedIn)
		{
			UpdateConnectButtons();
		}
	}
}
