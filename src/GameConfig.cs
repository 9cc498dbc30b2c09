using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using StringDictionary = System.Collections.Generic.Dictionary<string, object>;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// Settings are layered: later sources overwrite matching keys from earlier ones.
/// </summary>
public class GameConfig : RENROREX.Singleton<GameConfig>
{
	// A dictionary that contains all config settings ( both default settings and settings that has been overridden )
	private StringDictionary config;
	
	// List of asset bundles that we should download config assets from
	string[] ABConfigFiles = new string[] { "gameconfig.json", "products.json" };

    public bool IsDownloading { get; private set; }

	private static MilenorAssets.LoadProgressHandler ff;
	
	/// <summary> Constuctor </summary>
	public GameConfig() 
	{
		// The default config is read first so the game config can override it key by key.
		config = new StringDictionary();

		// Default config file that can always be found on disk for testing
		ReadSettingsFromAssets("defaultConfig");

		// The config file that the game team and marketing team would like to use for testing and the approved config file for public release
		ReadSettingsFromAssets("gameConfig");
	}
	
	/// <summary> OPTIONAL - Download new config settings from a remote server </summary>
	public void TryDownloadConfig() {
		MilenorAssets.Load(ABConfigFiles,
		                         // success
		                         cachedFiles => 
		{
			Utils.DebugLog("GameConfig: Loaded config assets");

			// Each downloaded file is merged over the settings loaded so far, in the order the
			// loader returns them.
			foreach(KeyValuePair<string, string> file in cachedFiles)
			{
				using (var tr = new StreamReader(file.Value)) 
				{
					ParseSettings(tr.ReadToEnd());
				}
			}
			IsDownloading = false;
		},
		// error
		(files, errorCode) => {
			Utils.DebugLog("GameConfig: Failed to load assets, errorcode: " + errorCode.ToString());
			IsDownloading = false;
		},
		//progress
		(downloaded, loading, totalToDownload, nowDownloaded) => 
		{
		}
		);
		// Set after Load is called; if the loader calls back at once, this can leave the flag true
		// after completion.
		IsDownloading = true;
	}
	
	/// <summary> Check to see if an option has been set in the config file </summary>
	/// <param name="fullName">
	/// A <see cref="System.String"/> path to the desired option, these follows the standard C# nameing convention with a dot as a separator
	/// For example: powerup.magnet.spawnprobability refers to the value of spawnprobability within the dictionary magnet inside the dictionary powerup
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/> true if an option exists within the config file
	/// </returns>
	public bool HasOption(string fullName)
	{
		String name = fullName;
		StringDictionary d = this.config;
		if (IsPath(fullName))
		{
			String[] names = SplitName(fullName); 
			// Walks each dotted segment but the last; a missing segment means the option does not
			// exist.
			for (int i = 0; i < names.Length - 1; i++)
			{
				String s = names[i];
				if (!d.ContainsKey(s))	{ return false; }
				// A non-dictionary value on the path holds no options below it.
				d = d[s] as StringDictionary;			
				if (d == null)	{ return false; }
			}
			name = names[names.Length - 1];
		}
		return d.ContainsKey(name);
	}

	/// <summary> Retrieve a config option based on its path </summary>
	private object GetOptionWithPath(string n)
	{
		if (IsPath(n))
		{
			String[] names = SplitName(n); 
			StringDictionary d = this.config;
			for (int i = 0; i < names.Length - 1; i++)
			{
				String s = names[i];
				// No existence checks here; callers go through HasOption first.
				d = d[s] as StringDictionary;			
			}
			return d[names[names.Length - 1]];		
		}
		return config[n];
	}
	
	/// <summary> Get a config file setting or if it doesn't exist, the supplied default value </summary>
	public T GetOption<T>(string name, T defaultValue)
	{		
		if (!HasOption(name)) { return defaultValue; }
		// A value of another type is converted, e.g. a JSON integer read as float.
		object value = GetOptionWithPath(name);
		return value is T ? (T) value : (T) Convert.ChangeType(value, typeof(T));
	}
	
	/// <summary> Check to see if the value of an option is of a certain type </summary>
	public bool IsOptionOfType(string name, Type t)
	{
		return HasOption(name) && (GetOption<object>(name, null).GetType() == t);
	}
	
	/// <summary> Check to see if the value of an option is of a certain type </summary>
	public bool IsOptionOfType<T>(string name) 
	{
		return IsOptionOfType(name, typeof(T));
	}

	/// <summary> Read the contents of a JSON file from the local assets folder </summary>
	public void ReadSettingsFromAssets(string filename)
	{
		// the contents of the file is in the JSON format
		TextAsset config = Resources.Load<TextAsset>(filename);
		if (config != null)
		{
			ParseSettings(config.text);
		}
		else
		{
			Debug.LogWarning("Failed to read asset config " + filename);
		}
	}

	/// <summary> Parse the contents of a JSON file and update game settings with its contents </summary>
	private void ParseSettings(string settings) 
	{
		StringDictionary dict = JsonReader.Deserialize<StringDictionary>(settings);
		RecursiveMerge(config, dict);
	}

	/// <summary> Merge the contents of two dictionaries </summary>
	private void RecursiveMerge(StringDictionary a, StringDictionary b)
	{
		foreach(KeyValuePair<string, object> keypair in b)
		{
			if(a.ContainsKey(keypair.Key))
			{
				// Nested objects merge key by key, so an override file only needs the keys it
				// changes; a dictionary over a scalar replaces it.
				if(keypair.Value is StringDictionary && a[keypair.Key] is StringDictionary)
				{
					RecursiveMerge(a[keypair.Key] as StringDictionary, keypair.Value as StringDictionary);
				}
				else
				{
					a.Remove(keypair.Key);
					a.Add(keypair.Key, keypair.Value);
				}
			}
			else
			{
				a.Add(keypair.Key, keypair.Value);
			}
		}
	}
	
	private string[] SplitName(string n) 
	{
		// Empty segments are dropped, so "a..b" is treated as "a.b".
		return n.Split(new Char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
	}
		
	private bool IsPath(string n) 
	{
		return n.Contains(".");	
	}
}
