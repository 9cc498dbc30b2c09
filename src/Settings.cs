/*
 * Keeps the sound-effect and music flags in a scene-persistent singleton and migrates stored prefs
 * when the settings version changes. Awake registers the instance and compares the stored
 * SETTINGS_VERSION with the current one. Version 3 is upgraded with coins awarded, and any other
 * mismatch deletes all prefs and writes the current version. The flags are then read with a
 * default of on. Save writes both flags and dispatches SettingsChanged.
 */
using System;
using UnityEngine;
using StageSignal = RENROREX.Signals.BubbleSignal;

public class Settings : MonoBehaviour {
    /// <summary>
    /// A stored version equal to this value takes the upgrade path instead of a wipe.
    /// </summary>
    private const int SOFTLAUNCH_VERSION = 3;
    public const int SETTINGS_VERSION = 8;
    
    private bool _sfxEnabled;
    private bool _musicEnabled;
    private static Settings _instance;
    private StageSignal _signal;

    /// <summary>
    /// True if settings were updated this time (needs to be communicated);
    /// </summary>
    public bool SettingsUpdated;

    /// <summary>
    /// When settings are updated, store how many coins the user should be awarded
    /// </summary>
    public int AwardedCoinsWhenUpdating = 0;

    #region Public API

    public bool SfxEnabled
    {
        get { return _sfxEnabled; }
        set { _sfxEnabled = value; }
    }

    public bool MusicEnabled
    {
        get { return _musicEnabled; }
        set { _musicEnabled = value; }
    }

    /// <summary>
    /// Returns the instance from the last Awake, or null before any Awake has run.
    /// </summary>
    public static Settings Instance()
    {
        return _instance;
    }

    #endregion

    void Awake()
    {
		DontDestroyOnLoad(this.gameObject);
        _instance = this;
        _signal = new StageSignal(transform);
        
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install stores 0, takes the
        // wipe path and writes the current version.
        int version = PlayerPrefs.GetInt("SETTINGS_VERSION");
        if (version != Settings.SETTINGS_VERSION){
            if (version == SOFTLAUNCH_VERSION){
				UpgradeSoftlaunchSettings();
			}else{
				PlayerPrefs.DeleteAll ();
				PlayerPrefs.SetInt ("SETTINGS_VERSION", Settings.SETTINGS_VERSION);
				PlayerPrefs.Save ();
			}
		}

        _sfxEnabled = HPlayerPrefs.GetInt("SettingSfxEnabled", 1) == 1;
        _musicEnabled = HPlayerPrefs.GetInt("SettingMusicEnabled", 1) == 1;
    }

    private void UpgradeSoftlaunchSettings()
    {
        Utils.DebugLog("Upgrading from soft-launch version settings, awarding coins...");
        // calculate how many coins user needs to be given
        int customCoinsForTheSoftlaunfVersion = PlayerPrefs.GetInt("PlayerDataCoinCount");
        int LEVEL_COUNT = 100; // hard coded here

        for (int i = 0; i < LEVEL_COUNT; i++)
        {
            string stageID = String.Format("Stage{0}", i);
            customCoinsForTheSoftlaunfVersion += PlayerPrefs.GetInt(stageID + "CheckpointsOpened", 0);
        }

        AwardedCoinsWhenUpdating = customCoinsForTheSoftlaunfVersion;


        // copy remaining settings
        int sfxEnabled = PlayerPrefs.GetInt("SettingSfxEnabled", 1);
        int musicEnabled = PlayerPrefs.GetInt("SettingMusicEnabled", 1);

        // update version
        PlayerPrefs.DeleteAll();
        // The version is written with PlayerPrefs, the same way Awake reads it; the other values
        // go through HPlayerPrefs.
        PlayerPrefs.SetInt("SETTINGS_VERSION", Settings.SETTINGS_VERSION);
        HPlayerPrefs.SetInt("PlayerDataCoinCount", customCoinsForTheSoftlaunfVersion);
        HPlayerPrefs.SetInt("SettingSfxEnabled", sfxEnabled);
        HPlayerPrefs.SetInt("SettingMusicEnabled", musicEnabled);
        HPlayerPrefs.Save();
        // These two public fields are left for other code to read after the upgrade.
        SettingsUpdated = true;
    }
    
    // Update is called once per frame
    void Update () {
    }

    public void Save()
    {
        HPlayerPrefs.SetInt("SettingSfxEnabled", (_sfxEnabled ? 1 : 0));
        HPlayerPrefs.SetInt("SettingMusicEnabled", (_musicEnabled ? 1 : 0));
        HPlayerPrefs.Save();

        // Dispatched only after the values have been saved.
        _signal.Dispatch(new SettingsChanged());
    }
}
