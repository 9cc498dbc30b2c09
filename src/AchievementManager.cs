/*
 * Tracks a fixed set of achievements, checks player statistics against thresholds every frame,
 * keeps completion and reward flags in HPlayerPrefs, and reports collected achievements to the
 * Unity Social platform. Start builds the Achievements dictionary, applies configured rewards,
 * loads saved flags and registers the analyzers. Update then runs each analyzer, which feeds
 * UpdateAchievementProgress, which completes an achievement once its value reaches its target.
 * Completion refreshes the UI, dispatches AchievementCompleted through the bubble signal and
 * saves. Listen handles login, social connection and reward collection, and any service report
 * made before login waits in a queue until a GameCenterLoggedIn message arrives.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENROREX.Achievements;
using RENROREX.Signals;
using UnityEngine.SocialPlatforms;


public class AchievementManager : MonoBehaviour, RENROREX.Signals.IChainListener
{
	public GameObject AchievementPrefab;
	public GameObject AchievementGroup1;
	public GameObject AchievementGroup3;
	
	GameObject AchievementContainer;
	/// <summary>
	/// Fallback used by SetAchievementRewards when the config has no default reward key, and the
	/// starting Reward of every achievement built in AddAchievements.
	/// </summary>
	int AchievementReward;
	
	/// <summary>
	/// Keyed by achievement Name and filled in AddAchievements; every other member looks entries up
	/// by that name.
	/// </summary>
	public Dictionary<string, RENROREX.Achievements.Achievement> Achievements
	{ get; private set; }
	
	public static AchievementManager Instance
	{ get; private set; }
	
	/// <summary>
	/// Per-frame checks keyed by a name; AddAnalyzer keeps the first action registered under a name
	/// and ignores later ones.
	/// </summary>
	private Dictionary<string, System.Action<bool>> analyzers;
	
	private RENROREX.Signals.BubbleSignal _signal;
	
	/// <summary>
	/// Set when a GameCenterLoggedIn message arrives; until then PostAchievementToService queues
	/// its reports instead of sending them.
	/// </summary>
	private bool loggedIn;
	/// <summary>
	/// Stays empty until login; Save writes it as the owner id only when it is non-empty.
	/// </summary>
	private string loggedUserId = string.Empty;
	/// <summary>
	/// Service reports waiting for login, run in arrival order by Listen.
	/// </summary>
	private Queue<System.Action> deferredActions = new Queue<System.Action>();
	
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		Instance = this;
		
		// The PlayService component is added to this same object, so it lives alongside the
		// manager and is kept across scene loads with it.
		InitializeSocialBackend();
		// Signals dispatched by CompleteAchievement start from this transform.
		_signal = new BubbleSignal(transform);
		
		analyzers = new Dictionary<string, System.Action<bool>>();
		
		
		Achievements = new Dictionary<string, RENROREX.Achievements.Achievement>();
	}

	private void InitializeSocialBackend()
	{
		gameObject.AddComponent<PlayService>();
	}
	
	private void Start()
	{
		// Order matters: SetAchievementRewards and Load iterate Achievements, so AddAchievements
		// must fill it first, and Load then overwrites the Achieved and RewardCollected flags set
		// in the list.
		AddAchievements();
		SetAchievementRewards();
		Load();
		
		// These names only key the analyzers dictionary; each analyzer covers one achievement
		// group.
		AddAnalyzer("flightDistanceAch1", AnalyzerCheckForFlightDistance);
		AddAnalyzer("crashCountAch1", AnalyzerCheckForCrashCount);
		AddAnalyzer("flightWithoutCrashAch1", AnalyzerFlyWithoutCrash);
		AddAnalyzer("coinsCollectedAch1", AnalyzerCoinsCollected);
		AddAnalyzer("checkpointsOpenedAch1", AnalyzerCheckpointsOpened);
		AddAnalyzer("starsCollected", AnalyzerStarsCollected);
		AddAnalyzer("timePlayed", AnalyzerTimePlayed);
	}
	
	public void AddAnalyzer(string name, System.Action<bool> a)
	{
		if (!analyzers.ContainsKey(name))
		{
			analyzers.Add(name, a);
		}
	}
	
	private void Update()
	{
		// Every analyzer runs each frame, so progress values stay current even for achievements
		// already achieved.
		foreach(var analyzer in analyzers.Values)
		{
			analyzer(true);
		}
	}

	private void SetAchievementRewards()
	{
		// The default reward comes from the config key rewards.defaults.achievement, falling back
		// to AchievementReward. Each achievement can then override it with rewards.achievements
		// plus its Name, for example rewards.achievements.Play1Hour.
		var defRew = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("rewards.defaults.achievement", AchievementReward);
		foreach (var value in Achievements)
		{
			value.Value.Reward = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("rewards.achievements." + value.Value.Name, defRew);
		}
	}

	private void CompleteAchievement(string name)
	{
		// Unknown names are only logged, and already achieved entries are left alone, so the
		// completion event is not dispatched twice.
		if (Achievements.ContainsKey(name))
		{
			if (!Achievements[name].Achieved)
			{
				CompleteAchievement(Achievements[name]);
			}
		}
		else
		{
			Utils.DebugLog("AchievementManager::CompleteAchievement, no such Achievement: " + name);
		}
	}
	
	private void CompleteAchievement(RENROREX.Achievements.Achievement ach)
	{
		CompleteAchievement(ach, true);
	}
	
	/// <summary>
	/// Marks the achievement achieved, refreshes any built UI, dispatches AchievementCompleted when
	/// sendEvent is true, and saves. It does not report to the social service; that happens only
	/// when the reward is collected.
	/// </summary>
	private void CompleteAchievement(RENROREX.Achievements.Achievement ach, bool sendEvent)
	{
		ach.Achieved = true;
		UpdateUIItems();
		
		Utils.DebugLog("[[Achievement completed]]: " + ach.Name);
		
		
		if (sendEvent) _signal.Dispatch(new AchievementCompleted(ach));
		Save();
	}
	
	private void Load(string userId = "")
	{
		// With a user id, saved flags are wiped when the stored owner id differs, so another
		// account's progress is not loaded. When no owner id is stored, the lookup default is
		// userId itself, so nothing is wiped.
		if (userId != string.Empty)
		{
			string ident = HPlayerPrefs.GetString("Archievents_id", userId);
			if (ident != userId)
			{
				foreach (KeyValuePair<string, Achievement> item in Achievements)
				{
					string achievementPrefix = string.Format("Archievents{0}", item.Key);
					HPlayerPrefs.DeleteKey(achievementPrefix + "Achieved");
					HPlayerPrefs.DeleteKey(achievementPrefix + "RewardCollected");
				}
			}
		}
		
		// Missing keys read as 0, which gives false for both flags.
		foreach (KeyValuePair<string, Achievement> item in Achievements)
		{
			string achievementPrefix = string.Format("Archievents{0}", item.Key);
			item.Value.Achieved = HPlayerPrefs.GetInt(achievementPrefix + "Achieved", 0) == 0 ? false : true;
			item.Value.RewardCollected = HPlayerPrefs.GetInt(achievementPrefix + "RewardCollected", 0) == 0 ? false : true;
		}
	}
	
	private void Save()
	{
		// The owner id is written only after login, so progress saved before login carries no
		// owner and is kept by the next Load for any user.
		if (loggedUserId != string.Empty)
		{
			HPlayerPrefs.SetString("Archievents_id", loggedUserId);
		}
		
		foreach (KeyValuePair<string, Achievement> item in Achievements)
		{
			string achievementPrefix = string.Format("Archievents{0}", item.Key);
			HPlayerPrefs.SetInt(achievementPrefix + "Achieved", item.Value.Achieved ? 1 : 0);
			HPlayerPrefs.SetInt(achievementPrefix + "RewardCollected", item.Value.RewardCollected ? 1 : 0);
		}
		
		// Flushes to storage on every save, which happens on each completion and each reward
		// collection.
		HPlayerPrefs.Save();
	}
	
	private void AddAchievements()
	{
		// Achievements share these group objects by reference. GroupId -1 marks a group whose
		// items each get their own header and show no stat value, and group 7 marks its stat as a
		// time span.
		var listGroups = new List<AchievementGroup>()
		{
			new AchievementGroup(){ GroupId = 1, IconId = 5, StatDescriptionTextId = "STR_SRC9",  ShowStatValue = true },
			new AchievementGroup(){ GroupId = 2, IconId = 4, StatDescriptionTextId = "STR_SRC13", ShowStatValue = true },
			new AchievementGroup(){ GroupId = 3, IconId = 3, StatDescriptionTextId = "STR_SRC17", ShowStatValue = true },
			new AchievementGroup(){ GroupId = 4, IconId = 6, StatDescriptionTextId = "STR_SRC21", ShowStatValue = true },
			new AchievementGroup(){ GroupId = 5, IconId = 2, StatDescriptionTextId = "STR_SRC25", ShowStatValue = true },
			new AchievementGroup(){ GroupId = 6, IconId = 1, StatDescriptionTextId = "STR_SRC29", ShowStatValue = true },
			new AchievementGroup(){ GroupId = 7, IconId = 0, StatDescriptionTextId = "STR_SRC33", ShowStatValue = true, IsTimeSpan = true },
			new AchievementGroup(){ GroupId = -1,IconId = 0, StatDescriptionTextId = "STR_SRC37", ShowStatValue = false }
		};

		// Entries of one group must stay next to each other, because CreateUIItems adds a new
		// header whenever GroupId changes from the previous item.
		var listTrophies = new List<Achievement>()
		{
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_01", GameCenterId = "1",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC10", Name = "Fly2000meters",                   TrophyId = 0, Group = listGroups[0], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_02", GameCenterId = "2",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC11", Name = "Fly20000meters",                  TrophyId = 1, Group = listGroups[0], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_03", GameCenterId = "3",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC12", Name = "Fly200000meters",                 TrophyId = 2, Group = listGroups[0], RewardCollected = false},
			
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_04", GameCenterId = "4",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC14", Name = "Crash1000times",                 TrophyId = 0, Group = listGroups[1], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_05", GameCenterId = "5",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC15", Name = "Crash5000times",                 TrophyId = 1, Group = listGroups[1], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_06", GameCenterId = "6",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC16", Name = "Crash10000times",                TrophyId = 2, Group = listGroups[1], RewardCollected = false},

			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_07", GameCenterId = "7",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC18", Name = "Fly200metersWhitoutCrashing",    TrophyId = 0, Group = listGroups[2], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_08", GameCenterId = "8",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC19", Name = "Fly500metersWhitoutCrashing",    TrophyId = 1, Group = listGroups[2], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_09", GameCenterId = "9",  Reward = AchievementReward,  DescriptionTextId = "STR_SRC20", Name = "Fly1000metersWhitoutCrashing",   TrophyId = 2, Group = listGroups[2], RewardCollected = false},

			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_10", GameCenterId = "19", Reward = AchievementReward,  DescriptionTextId = "STR_SRC22", Name = "Collect10Coins",                  TrophyId = 0, Group = listGroups[3], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_11", GameCenterId = "20", Reward = AchievementReward,  DescriptionTextId = "STR_SRC23", Name = "Collect20Coins",                  TrophyId = 1, Group = listGroups[3], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_12", GameCenterId = "21", Reward = AchievementReward,  DescriptionTextId = "STR_SRC24", Name = "Collect30Coins",                  TrophyId = 2, Group = listGroups[3], RewardCollected = false},

			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_13", GameCenterId = "16", Reward = AchievementReward,  DescriptionTextId = "STR_SRC26", Name = "Open10Checkpoints",               TrophyId = 0, Group = listGroups[4], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_14", GameCenterId = "17", Reward = AchievementReward,  DescriptionTextId = "STR_SRC27", Name = "Open25Checkpoints",               TrophyId = 1, Group = listGroups[4], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_15", GameCenterId = "18", Reward = AchievementReward,  DescriptionTextId = "STR_SRC28", Name = "Open50Checkpoints",               TrophyId = 2, Group = listGroups[4], RewardCollected = false},

			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_16", GameCenterId = "13", Reward = AchievementReward,  DescriptionTextId = "STR_SRC30", Name = "Collect20Stars",                 TrophyId = 0, Group = listGroups[5], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_17", GameCenterId = "14", Reward = AchievementReward,  DescriptionTextId = "STR_SRC31", Name = "Collect40Stars",                 TrophyId = 1, Group = listGroups[5], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_18", GameCenterId = "15", Reward = AchievementReward,  DescriptionTextId = "STR_SRC32", Name = "Collect80Stars",                 TrophyId = 2, Group = listGroups[5], RewardCollected = false},
			
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_19", GameCenterId = "10", Reward = AchievementReward,  DescriptionTextId = "STR_SRC34",  Name = "Play1Hour",                          TrophyId = 0, Group = listGroups[6], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_20", GameCenterId = "11", Reward = AchievementReward,  DescriptionTextId = "STR_SRC35",  Name = "Play1Day",                           TrophyId = 1, Group = listGroups[6], RewardCollected = false},
			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_21", GameCenterId = "12", Reward = AchievementReward,  DescriptionTextId = "STR_SRC36",  Name = "Play1Week",                          TrophyId = 2, Group = listGroups[6], RewardCollected = false},

			new Achievement() { PlayServiceId = "PLAY_ACHIEVEMENT_ID_22", GameCenterId = "26", Reward = AchievementReward,  DescriptionTextId = "STR_SRC38",  Name = "LogIntoFacebook",                    TrophyId = 2, Group = listGroups[7], RewardCollected = false},
		};

		foreach (var arc in listTrophies)
		{
			// Dictionary.Add throws on a duplicate key, so every Name in the list must be unique.
			Achievements.Add(arc.Name, arc);
		}

		// LogIntoFacebook has no analyzer; this gives it progress 0 of 1, and the
		// SocialFriendsConnected message completes it instead.
		UpdateAchievementProgress("LogIntoFacebook", 0.0f, 1.0f);
	}
	
	/// <summary>
	/// Creates the UI items for AchievementContainer
	/// </summary>
	private void CreateUIItems()
	{
		if (AchievementContainer == null)
		{
			return;
		}
		
		// Items are laid out downward from y = -4.35: a new group first moves 1.60 for its header,
		// then each item takes 2.7. A first group of three items sits at -5.95, -8.65 and -11.35,
		// and the next group starts at -11.35 - 2.7 - 1.60 = -15.65.
		float y = -4.35f;
		if (AchievementContainer.transform.childCount > 0)
		{
			foreach (Transform child in AchievementContainer.transform)
			{
				// The child named header is kept; every other child, including items built
				// earlier, is destroyed before rebuilding.
				if (child.gameObject.name != "header")
					Destroy(child.gameObject);
			}
		}
		int prevGroup = -1;
		foreach (var ach in Achievements.Values)
		{
			var itemGO = Instantiate(AchievementPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			var item = itemGO.GetComponent<AchievementItem>();
			// The header is parented to the first item of its group, and that item keeps the
			// header's TextMesh and TextMeshLocale to show group status. Items with GroupId -1
			// each get their own header from AchievementGroup1.
			if (ach.Group.GroupId != prevGroup || ach.Group.GroupId == -1)
			{
				y -= 1.60f;
				prevGroup = ach.Group.GroupId;
				var header = Instantiate(ach.Group.GroupId == -1 ? AchievementGroup1 : AchievementGroup3, Vector3.zero, Quaternion.identity) as GameObject;
				item.groupStatus = header.GetComponentInChildren<TextMesh>();
				item.groupStatusLocale = header.GetComponentInChildren<TextMeshLocale>();
				header.transform.parent = itemGO.transform;
			}
			item.SetAchievement(ach);
			item.AttachLocaleDelegates();
			itemGO.transform.parent = AchievementContainer.transform;
			itemGO.transform.localPosition = new Vector3(10.5f, y, -0.2f);
			y -= 2.7f;
		}
		// The scroll length is the measured content plus a fixed 9.35 margin; the container's
		// parent must carry a tk2dUIScrollableArea.
		AchievementContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = 9.35f + AchievementContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().MeasureContentLength();
	}
	
	public void UpdateUIItems(GameObject achievementContainer = null)
	{
		// The first container passed in is stored and built. Later calls, with or without a
		// container, only refresh the existing items, so a different container passed later is
		// ignored.
		if (achievementContainer != null && AchievementContainer == null)
		{
			AchievementContainer = achievementContainer;
			CreateUIItems();
			return;
		}
		else if (AchievementContainer == null)
		{
			return;
		}
		foreach (var item in AchievementContainer.transform.GetComponentsInChildren<AchievementItem>())
		{
			// Items are matched by AchievementID against the Achievements keys; unmatched items
			// are left unchanged.
			if (Achievements.ContainsKey(item.AchievementID()))
			{
				item.SetAchievement(Achievements[item.AchievementID()]);
			}
        }
	}
	
	public void Listen<T>(T message)
	{
		if (message is GameCenterLoggedIn)
		{
			var gcmessage = message as GameCenterLoggedIn;
			loggedUserId = gcmessage.LocalUserId;
			// Load runs before the queue drains, so a different user's saved flags are cleared
			// first; the queued reports then run in the order they were queued.
			Load(gcmessage.LocalUserId);
			loggedIn = true;
			while (deferredActions.Count > 0)
			{
				var deferred = deferredActions.Dequeue();
				deferred();
			}
		}
		else if (message is SocialFriendsConnected)
		{
			// Completion is skipped once achieved, so repeated connections do not re-fire the
			// notification.
			var loginAchievement = Achievements.Values.FirstOrDefault(item => item.Name == "LogIntoFacebook");
			if (loginAchievement != null && !loginAchievement.Achieved)
			{
				CompleteAchievement(loginAchievement);
			}
		}
		else if (message is AchievementRewardCollected)
		{
			var arcmessage = message as AchievementRewardCollected;
			// The achievement carried by the message replaces the stored entry under its Name,
			// marked achieved and collected. The UI then refreshes, full completion is reported to
			// the service, and the flags are saved. Names not in Achievements are ignored.
			if (Achievements.ContainsKey(arcmessage.achievement.Name))
			{
				arcmessage.achievement.Achieved = true;
				arcmessage.achievement.RewardCollected = true;
				Achievements[arcmessage.achievement.Name] = arcmessage.achievement;
				UpdateUIItems();
				PostAchievementToService(arcmessage.achievement);
				Save();
			}
		}
	}
	
	private void PostAchievementToService(Achievement arc)
	{
		// Reports 100 percent for PlayServiceId through the Unity Social API; the result is only
		// logged.
		var action = new System.Action(() =>
		                               {
			IAchievement achievement = Social.CreateAchievement();
			achievement.id = arc.PlayServiceId;
			achievement.percentCompleted = 100.00;
			achievement.ReportProgress((bool result) =>
			                           {
				if (result)
				{
					Utils.DebugLog("AchievementManager::CompleteAchievement, Successfully reported progress");
				}
				else
				{
					Utils.DebugLog("AchievementManager::CompleteAchievement, Failed to report progress");
				}
			}
			);
		});
		// Before login the report is queued and runs once GameCenterLoggedIn arrives.
		if (loggedIn)
		{
			action();
		}
		else
		{
			deferredActions.Enqueue(action);
		}
		
	}
	
	private void UpdateAchievementProgress(string name, float value, float target)
	{
		// Progress values are stored even after completion, so displayed progress keeps updating,
		// while completion fires only on the first call where value reaches target. Unknown names
		// are ignored.
		if (Achievements.ContainsKey(name))
		{
			Achievements[name].currentValue = value;
			Achievements[name].targetValue = target;
			if (!Achievements[name].Achieved)
			{
				if (value >= target)
				{
					CompleteAchievement(Achievements[name]);
				}
			}
		}
	}
	
	private void AnalyzerCheckForFlightDistance(bool v)
	{
		// With AlltimeDistance at 12000, Fly2000meters (target 10000) completes, while
		// Fly20000meters stays at 12000 of 50000.
		UpdateAchievementProgress("Fly2000meters", Statistics.Instance().AlltimeDistance, 10000);
		UpdateAchievementProgress("Fly20000meters", Statistics.Instance().AlltimeDistance, 50000);
		UpdateAchievementProgress("Fly200000meters", Statistics.Instance().AlltimeDistance, 200000);
	}
	
	private void AnalyzerCheckForCrashCount(bool v)
	{
		// Crash targets are 1000, 2000 and 3000 all-time crashes.
		UpdateAchievementProgress("Crash1000times", Statistics.Instance().AlltimeCrashes, 1000);
		UpdateAchievementProgress("Crash5000times", Statistics.Instance().AlltimeCrashes, 2000);
		UpdateAchievementProgress("Crash10000times", Statistics.Instance().AlltimeCrashes, 3000);
	}
	
	private void AnalyzerFlyWithoutCrash(bool v)
	{
		UpdateAchievementProgress("Fly200metersWhitoutCrashing", Statistics.Instance().AlltimeDistanceWithoutCrashing, 300);
		UpdateAchievementProgress("Fly500metersWhitoutCrashing", Statistics.Instance().AlltimeDistanceWithoutCrashing, 600);
		UpdateAchievementProgress("Fly1000metersWhitoutCrashing", Statistics.Instance().AlltimeDistanceWithoutCrashing, 1000);
	}
	
	private void AnalyzerStarsCollected(bool v)
	{
		// The integer star count is compared as a float; 35 stars completes Collect20Stars but
		// neither of the other two.
		int starsCollected = Statistics.Instance().GetStarCount();
		UpdateAchievementProgress("Collect20Stars", starsCollected, 35);
		UpdateAchievementProgress("Collect40Stars", starsCollected, 70);
		UpdateAchievementProgress("Collect80Stars", starsCollected, 201);
	}
	
	private void AnalyzerCoinsCollected(bool v)
	{
		UpdateAchievementProgress("Collect10Coins", Statistics.Instance().CoinsCollected, 40);
		UpdateAchievementProgress("Collect20Coins", Statistics.Instance().CoinsCollected, 80);
		UpdateAchievementProgress("Collect30Coins", Statistics.Instance().CoinsCollected, 160);
	}
	
	private void AnalyzerCheckpointsOpened(bool v)
	{
		UpdateAchievementProgress("Open10Checkpoints", Statistics.Instance().CheckpointsOpened, 50);
		UpdateAchievementProgress("Open25Checkpoints", Statistics.Instance().CheckpointsOpened, 100);
		UpdateAchievementProgress("Open50Checkpoints", Statistics.Instance().CheckpointsOpened, 200);
	}
	
	private void AnalyzerTimePlayed(bool v)
	{
		// AlltimeFlightTime is read as seconds and compared in hours: 36000 seconds is 10 hours,
		// which completes Play1Hour and Play1Day but not Play1Week (30).
		TimeSpan t = TimeSpan.FromSeconds(Statistics.Instance().AlltimeFlightTime);
		UpdateAchievementProgress("Play1Hour", (float)t.TotalHours, 1);
		UpdateAchievementProgress("Play1Day", (float)t.TotalHours, 10);
		UpdateAchievementProgress("Play1Week", (float)t.TotalHours, 30);
	}
}
