/*
 * Builds the stage tables from the map's hangar objects, tracks which stage is played and which
 * are unlocked, and loads stages into the running scene. LoadStages must run first: it keys every
 * stage by scene name, finds the first and last stage, numbers the normal stages along the chain
 * and restores the saved unlock states. LoadStage destroys the previous stage root, adds the new
 * scene and raises a flag. On a later Update the root is found, sky textures, tile material and
 * music are chosen for the stage, and the loaded and reset signals go out.
 */
using UnityEngine;
using RENROREX.Signals;
using System.Collections.Generic;
using System.Linq;

// ============================================================================

/// <summary>
/// Controls map stage loading and such.
/// </summary>
public class StageManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance is null until this object has woken.
	/// </summary>
	private static StageManager _manager;

	private string _firstStageName;         // First stage in the game
	private string _lastStageName;          // The game is over after I pass this
	private string _currentStage;           // Currently playing stage
	private GameObject _currentStageRoot;   // Root-node of the level which is just been unloaded

	/// <summary>
	/// Both tables are keyed by scene name and refilled together by LoadStages, so every key in
	/// Stages has a hangar in StageHangar.
	/// </summary>
	public Dictionary<string, StageInfo> Stages = new Dictionary<string, StageInfo>();
	public Dictionary<string, Hangar> StageHangar = new Dictionary<string, Hangar>();
	
	private BubbleSignal _stageSignal;  // Stage signals
	
	// --- Public members ---

	public bool FirstLoad = true;           // First Load
	
	public static StageManager Instance
	{
		get { return _manager; }
	}

	/// <summary>
	/// Currently played map.
	/// </summary>
	public string CurrentStage { get { return _currentStage; } }

	/// <summary>
	/// Set to true when the stage has been finished.
	/// </summary>
	public bool StageOver { get; set; }
	
	/// <summary>
	/// Set to the name of the stage that's being loaded, during that time only.
	/// </summary>
	public string LoadingStage { get; private set; }
	
	/// <summary>
	/// Last level of the game.
	/// </summary>
	public string LastStageOfTheGame { get { return _lastStageName; } }

	/// <summary>
	/// First stage of the game.
	/// </summary>
	public string FirstStage { get { return _firstStageName; } }

	public string SelectedStage { get; set; }	// Stage where we are or recently visited

	/// <summary>
	/// Root node of last loaded level. Can be null!
	/// </summary>
	public GameObject CurrentStageRoot { get { return _currentStageRoot; } }

	/// <summary>
	/// Number of stages found.
	/// </summary>
	public int NumStages { get { return Stages.Count; } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		_manager = this;

		_currentStage = null;
		LoadingStage = null;
		_stageSignal = new BubbleSignal(transform);

		_currentStage = FirstStage;
	}
	
	/// <summary>
	/// Set by LoadStage and cleared by Update once the new stage's root is found and set up.
	/// </summary>
	bool stageLoaded = false;
	/// <summary>
	/// Frames left for the root to appear; LoadStage sets 10 and each frame without a root uses
	/// one.
	/// </summary>
	int stageLoadRetries = 0;
	
	void Update()
	{
		if (stageLoaded)
		{
			LoadingStage = null;

			StageInfo stge = GetStageInfo(_currentStage);
			// A stage without its own root object name uses its scene name, so scene Level3 would
			// look for an object named Level3.
			string rootObjName = stge.RootObjectName != null ? stge.RootObjectName : stge.SceneName;
			
			Utils.DebugLog(string.Format("Stage '{0}' loaded, getting root node '{1}'", stge.SceneName, rootObjName));
			_currentStageRoot = GameObject.Find(rootObjName);
			// While retries remain, a missing root is not reported; the method returns and tries
			// again next frame.
			Utils.Assert(_currentStageRoot != null || stageLoadRetries > 0, "Stage root object '" + rootObjName + "' not found!");
			if (_currentStageRoot == null)
			{
				stageLoadRetries--;
				return;
			}
								
			GameObject UseThisForTestingObj = GameObject.Find("UseThisForTesting");
			if(UseThisForTestingObj != null)
				UseThisForTestingObj.SetActive(false);

			// The world type picks the textures of the camera's back and three sky children, the
			// tile material and the music; an unlisted type gets the Grass set.
			switch(stge.WorldType)
			{
				case StageInfo.WORLD_TYPE.Welcome:
					GameObject.Find("MainCamera").transform.FindChild("back").renderer.material.mainTexture = Resources.Load<Texture2D>("Sky_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky0").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_0_plane1_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky1").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_0_plane2_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky2").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_0_plane3_00");
					Changetiles(Resources.Load<Material>("TileMapMaterials/Welcome_Tilemap_Atlas_Android"));
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Tutorial);
					break;
				case StageInfo.WORLD_TYPE.Grass:
				default:
					GameObject.Find("MainCamera").transform.FindChild("back").renderer.material.mainTexture = Resources.Load<Texture2D>("Sky_01");
					GameObject.Find("MainCamera").transform.FindChild("Sky0").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_1_plane1_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky1").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_1_plane2_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky2").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_1_plane3_00");
					Changetiles(Resources.Load<Material>("TileMapMaterials/Summer_Tilemap_Atlas_Android"));
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Theme);
					break;
				case StageInfo.WORLD_TYPE.Winter:
					GameObject.Find("MainCamera").transform.FindChild("back").renderer.material.mainTexture = Resources.Load<Texture2D>("Sky_02");
					GameObject.Find("MainCamera").transform.FindChild("Sky0").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_2_plane1_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky1").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_2_plane2_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky2").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_2_plane3_00");
					Changetiles(Resources.Load<Material>("TileMapMaterials/Winter_Tilemap_Atlas_Android"));
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Winter);
					break;
				case StageInfo.WORLD_TYPE.Future:
					GameObject.Find("MainCamera").transform.FindChild("back").renderer.material.mainTexture = Resources.Load<Texture2D>("Sky_03");
					GameObject.Find("MainCamera").transform.FindChild("Sky0").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_3_plane1_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky1").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_3_plane2_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky2").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_3_plane3_00");
					Changetiles(Resources.Load<Material>("TileMapMaterials/Future_Tilemap_Atlas_Android"));
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Future);
					break;
				case StageInfo.WORLD_TYPE.Desert:
					GameObject.Find("MainCamera").transform.FindChild("back").renderer.material.mainTexture = Resources.Load<Texture2D>("Sky_04");
					GameObject.Find("MainCamera").transform.FindChild("Sky0").renderer.material.mainTexture  = Resources.Load<Texture2D>("Sky_04");
					GameObject.Find("MainCamera").transform.FindChild("Sky1").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_4_plane1_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky2").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_4_plane3_00");
					Changetiles(Resources.Load<Material>("TileMapMaterials/Desert_Tilemap_Atlas_Android"));
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Egypt);
					break;
				
			}
			
			// Checked after the world type, so a boss stage replaces the sky, tiles and music,
			// while a challenge stage changes only the music.
			switch(stge.LevelType)
			{
				case StageType.Boss:
					GameObject.Find("MainCamera").transform.FindChild("back").renderer.material.mainTexture = Resources.Load<Texture2D>("Sky_05");
					GameObject.Find("MainCamera").transform.FindChild("Sky0").renderer.material.mainTexture  = Resources.Load<Texture2D>("Sky_05");
					GameObject.Find("MainCamera").transform.FindChild("Sky1").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_5_plane1_00");
					GameObject.Find("MainCamera").transform.FindChild("Sky2").renderer.material.mainTexture  = Resources.Load<Texture2D>("Horizon_5_plane3_00");
					Changetiles(Resources.Load<Material>("TileMapMaterials/Boss_Tilemap_Atlas_Android"));
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Boss);
					break;
				case StageType.Challenge:
					BackgroundMusic.Instance.SetMusic(BackgroundMusic.Music.Challenge);
					break;
			}
			
			// Send signals
			_stageSignal.Dispatch<NewStageLoaded>(new NewStageLoaded(_currentStageRoot, stge));
			_stageSignal.Dispatch<StageReset>(new StageReset(_currentStage));
			
			// Cleared here so this setup runs once per load.
			stageLoaded = false;
			
			// Challenge stages are never stored as the last stage, and the saved completed stage
			// is cleared only when a non-challenge stage loads.
			if (stge.LevelType != StageType.Challenge)
			{
				HPlayerPrefs.SetString("LastStage", _currentStage);
				HPlayerPrefs.DeleteKey("CompletedStage");
			}
		}
	}


	/// <summary>
	/// Scans every GameObject in the scene and gives each one whose name contains Chunk the new
	/// material and a scale of 1.0002 on x and y, 1 on z.
	/// </summary>
	void Changetiles(Material tileToMaterial)
	{
		GameObject[] objects = (GameObject[]) FindObjectsOfType ( typeof ( GameObject ) );
                   // Iterate through them
		foreach ( GameObject go in  objects )
		{
			if(go.gameObject.name.Contains("Chunk")){
				go.transform.localScale = new Vector3(1.0002f,1.0002f,1f);
				go.renderer.material = tileToMaterial;
			}
		}
	}
	
	/// <summary>
	/// Loads the stage descriptors from the Hangar objects in the sagamap.
	/// </summary>
	public void LoadStages()
	{	
		Utils.DebugLog("Loading stages from sagamap...");
		
		// These are the Hangar objects, in the sagamap
		Hangar[] hangars = FindObjectsOfType<Hangar>();
		
		// The tables and the first and last names start over, so a repeated call reflects only the
		// hangars present now.
		Stages = new Dictionary<string, StageInfo>();
		StageHangar = new Dictionary<string, Hangar>();
		_firstStageName = null;
		_lastStageName = null;
		
		// Get one iteration of hangars
		System.Array.ForEach(hangars, (Hangar h) =>
		{
			h.Initialize();

			StageInfo stge = h.StageInfo;
			string scene = stge.SceneName;

			// A duplicate scene name is logged and pauses the editor; the Add below then throws
			// for the existing key.
			if (Stages.ContainsKey(scene))
			{
				Debug.LogError("Error: stage '" + scene + "' already exists!");
				Debug.Break();
			}
			
			Stages.Add(scene, stge);
			StageHangar.Add(scene, h);

			// Select first and last stage
			if (stge.ThisIsFirstStage)
			{
				// The first hangar found flagged as first stage is kept and any later one is only
				// logged; the last stage follows the same rule.
				if (_firstStageName != null)
					Debug.LogError(string.Format("{0} set to first stage but {1} already is!", scene, _firstStageName));
				else
					_firstStageName = scene;
			}
			if (stge.ThisIsLastStage)
			{
				if (_lastStageName != null)
					Debug.LogError(string.Format("{0} set to last stage but {1} already is!", scene, _lastStageName));
				else
					_lastStageName = scene;
			}
		});
		
		// Without a first stage there is no chain to number, so ValidateStageChain is skipped.
		if (_firstStageName == null)
		{
			Debug.LogError("First stage not found!");
			Debug.Break();
		}
		else
		{
			ValidateStageChain();
		}
		
		Utils.DebugLog(string.Format("{0} stages found", Stages.Count));

		// Unlock states are read into the freshly filled tables, so they load after them; stats
		// load last.
		LoadUnlocks();
		Statistics.Instance().LoadStats();
	}
	
	/// <summary>
	/// Walks from the first stage, each step moving to the connected hangar that is not special,
	/// and numbers normal stages 0, 1, 2 in that order. Then every hangar gets a visible name: its
	/// VisibleStageId when set, otherwise its number plus one.
	/// </summary>
	private void ValidateStageChain()
	{
		int stageNum = 0;
		Hangar it = GetStageHangar(_firstStageName);
		
		Utils.DebugLog("Validating stage chain...");
		
		int stageCount = 0;
		
		Hangar normalHangar;
		while (it != null)
		{
			normalHangar = null;
			
			// Set the logical stage number on the stage
			if (!it.StageInfo.SpecialStage)
			{
				it.StageNumber = stageNum++;
				stageCount++;
			}
			
			// Go through all connected hangars, forward-find a normal stage (not special)
			foreach (Hangar h in it.connectedHangars)
			{
				if (h != null && !h.StageInfo.SpecialStage)
				{
					// With two normal connections, only the first in the list is followed and the
					// rest are logged.
					if (normalHangar != null)
						Debug.LogError("Multiple connections to normal stages in stage " + it.StageInfo.SceneName);
					else
						normalHangar = h;
				}
			}

			// The walk ends when a stage has no normal connection.
			it = normalHangar;
		}
		
		// Set named
		foreach (KeyValuePair<string, Hangar> kvp in StageHangar)
		{
			Hangar h = kvp.Value;

			// Visible names set to all stages; even specials. Specials use their own ID.
			if (h.StageInfo.VisibleStageId != null && h.StageInfo.VisibleStageId.Length > 0)
			{
				h.VisibleStageName = h.StageInfo.VisibleStageId;
			}
			else if (h.StageInfo.SpecialStage)
			{
				Debug.LogWarning("Special stage '" + h.StageInfo.SceneName + "' does not have visible name set, this is bad!");
			}
			else
			{
				// A normal stage without a VisibleStageId shows its zero-based number plus one, so
				// stage number 0 shows as 1.
				h.VisibleStageName = (h.StageNumber + 1).ToString();
			}
		}
		
		Utils.DebugLog(stageCount + " normal stages found");
	}
	
	/// <summary>
	/// Linear search over the values by scene name; returns null when none matches.
	/// </summary>
	public StageInfo GetStageInfoForScene(string sceneName)
	{
		foreach (StageInfo s in Stages.Values)
		{
			if (s.SceneName == sceneName)
				return s;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the hangar of the stage we are currently at.
	/// </summary>
	public Hangar GetCurrentStageHangar()
	{
		// The indexer throws when CurrentStage is null or not a key, so a stage must have been
		// loaded first.
		return StageHangar[CurrentStage];
	}
	
	/// <summary>
	/// Null for a name that no hangar has, which the world map checks for.
	/// </summary>
	public Hangar GetStageHangar(string name)
	{
		return StageHangar.ContainsKey(name) ? StageHangar[name] : null;
	}

	public Hangar GetNextNormalHangar(string name)
	{
		return GetNextNormalHangar(GetStageHangar(name));
	}

	/// <summary>
	/// Returns the first connection in list order that is not special, or null when there is none;
	/// unlike the chain walk it does not check for a second one.
	/// </summary>
	public Hangar GetNextNormalHangar(Hangar h)
	{
		// not very robust
		foreach (Hangar h2 in h.connectedHangars)
		{
			if (h2 != null && !h2.StageInfo.SpecialStage)
			{
				return h2;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Always marks the stage over. Only on a first pass does it unlock every connected hangar,
	/// specials included, and start construction on those flagged for it. It then saves and reports
	/// a significant event to Appirater.
	/// </summary>
	public void StagePassed(bool wasPassedPreviously)
	{
		Hangar h = GetStageHangar(CurrentStage);
		
		StageOver = true;
		
		if (!wasPassedPreviously)
		{
			Hangar[] connected = h.connectedHangars.ToArray();
			
			for (int i = 0; i < connected.Length; i++)
			{
				if (connected[i] == null)
					continue;
				
				if (connected[i].StageInfo.UnderConstructionWhenUnlocking)
				{
					connected[i].LevelState = Hangar.State.InConstruction;
					connected[i].StartBuilding();
				}
				else
				{
					connected[i].LevelState = Hangar.State.Unlocked;
				}
			}
		
			SaveUnlocks();
			
			// Entering next stage is a significant event (apprater)
			RENROREX.Appirater.UserDidSignificantEvent(true);
		}
	}
	
	/// <summary>
	/// The loading signal goes out while the old root still exists, then that root is destroyed and
	/// unused assets are freed before the new scene is added. Unity loads an additive level on the
	/// next frame, so the root is looked up in Update, which this method arms with the flag and ten
	/// retries.
	/// </summary>
	public void LoadStage(string id)
	{
		LoadingStage = id;
		StageOver = false;
		
		_stageSignal.Dispatch<NewStageLoading>(new NewStageLoading(id));
		
		// Destroy the current level
		if (_currentStageRoot)
		{
			Destroy(_currentStageRoot);
			// Forceful unload so leaks are minimized
			Resources.UnloadUnusedAssets();
		}
		
		// Load new one
		StageInfo stge = GetStageInfo(id);
		Application.LoadLevelAdditive(stge.SceneName);
		
		_currentStage = id;
		SelectedStage = id;
		stageLoaded = true;
		stageLoadRetries = 10;
	}
	
	/// <summary>
	/// Locks all stages except the first one.
	/// </summary>
	public void ResetUnlocks()
	{
		foreach (string name in Stages.Keys.ToArray())
		{
			GetStageHangar(name).LevelState = Hangar.State.Locked;
		}
		// The first stage reaches UnlockStage from Locked, so if it is flagged to be under
		// construction when unlocking, it starts building instead of opening at once.
		UnlockStage(FirstStage);
		SaveUnlocks();
	}
	
	// Load unlocks from PlayerPrefs
	private void LoadUnlocks()
	{
		foreach (KeyValuePair<string, StageInfo> kvp in Stages)
		{
			// Each state is stored as an int under StageUnlock_ plus the scene name; a stage never
			// saved reads 0, cast to Hangar.State.
			int savedState = HPlayerPrefs.GetInt(string.Format("StageUnlock_{0}", kvp.Key), 0);
			Hangar h = StageHangar[kvp.Key];
			h.LevelState = (Hangar.State)savedState;
		}
		
		// Unlock the first stage, always!
		StageHangar[FirstStage].LevelState = Hangar.State.Unlocked;
		
		// Update level states of the sagamap
		Hangar[] hangars = FindObjectsOfType<Hangar>();
		
		// Every hangar in the scene then runs UpdateLevelState so it reflects the states just
		// loaded.
		System.Array.ForEach(hangars, (Hangar h) =>
        {
			h.UpdateLevelState();
		});
	}
	
	/// <summary>
	/// Writes the state of every stage, not only changed ones, then flushes with Save.
	/// </summary>
	private void SaveUnlocks()
	{
		foreach (KeyValuePair<string, StageInfo> kvp in Stages)
		{
			Hangar h = StageHangar[kvp.Key];
			HPlayerPrefs.SetInt(string.Format("StageUnlock_{0}", kvp.Key), (int)h.LevelState);
		}
		HPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Debug helper: every hangar becomes Unlocked without construction, and the result is saved.
	/// </summary>
	public void DebugUnlockAllStages()
	{
		// Unlock all stages
		foreach (KeyValuePair<string, StageInfo> kvp in Stages)
		{
			Hangar h = GetStageHangar(kvp.Key);
			h.LevelState = Hangar.State.Unlocked;
			h.UpdateLevelState();
		}
		SaveUnlocks();
	}
	
	public bool StageExists(string name)
	{
		// A null name returns false before the lookup, which would throw on a null key; an unknown
		// name is logged.
		if (name == null) return false;
		if (Stages.ContainsKey(name))
			return true;
		
		Utils.DebugLog("StageExist: invalid stage '" + name + "'");
		return false;
	}

	public void UnlockStage(string name)
	{
		if(!StageExists(name)) return;
		
		Hangar h = GetStageHangar(name);
		// A hangar whose building is over comes here already unlocked, and is not built again.
		if (h.StageInfo.UnderConstructionWhenUnlocking && h.LevelState != Hangar.State.Unlocked)
		{
			h.LevelState = Hangar.State.InConstruction;
			h.StartBuilding();
		}
		else
		{
			h.LevelState = Hangar.State.Unlocked;
		}

		SaveUnlocks();
	}
	
	public StageInfo GetStageInfo(string name)
	{
		// For an unknown name this pauses the editor, and the indexer below still throws.
		if(!StageExists(name)) Debug.Break();
		
		return Stages[name];
	}
	
	/// <summary>
	/// Gets the highest position of all unlocked hangars for the map scroll limit.
	/// </summary>
	public Hangar GetHighestUnlockedHangar()
	{
		// Highest means greatest world y; hangars still being built count, and the result is null
		// when nothing is unlocked.
		Hangar highestunlocked = null;
		
		foreach (KeyValuePair<string, Hangar> kvp in StageHangar)
		{
			if (kvp.Value.LevelState == Hangar.State.Unlocked || kvp.Value.LevelState == Hangar.State.InConstruction)
			{
				if (highestunlocked == null || highestunlocked.transform.position.y < kvp.Value.transform.position.y)
					highestunlocked = kvp.Value;
			}
		}
		
		return highestunlocked;
	}
}
