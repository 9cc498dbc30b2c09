/*
 * Tracks the plane's flight statistics: distance and flight time are gathered each frame in
 * Update, and crashes, checkpoints and coins arrive as signals through Listen. Best results for
 * each stage are kept in a dictionary of StageRecord values. LoadStats must run before a stage
 * starts, because it builds that dictionary from StageManager's stages and the player prefs, and
 * SetStage and several signal handlers index the dictionary directly. SaveStats writes everything
 * back to the prefs, either for one stage or for all of them. Challenge stages take their own
 * path: distance is measured along one axis from the start point, tries are counted per day under
 * Day_ keys, and new bests are reported to leaderboards.
 */
using RENROREX.Signals;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Statistics : MonoBehaviour, IChainListener
{
	/// <summary>
	/// Base value for leaderboard points; subtracting the scaled score from it means a smaller
	/// distance gives more points.
	/// </summary>
	public const long SkynestScoreOffset = 1000000;
	public int[] WorldStarCosts;
	public int StarValueInCoins;
	/// <summary>
	/// Each entry is replaced in LoadConfig by the config option medal1, medal2 and so on, where
	/// index 0 reads medal1; the serialized value is used when the option is absent.
	/// </summary>
	public int[] MedalPercentages;
	/// <summary>
	/// Update reads this transform every frame, so Awake pauses the editor when it is unassigned.
	/// </summary>
	public GameObject Plane;

	/// <summary>
	/// Set by UpdateStageStats to the stage record as it stood before the finished run was merged
	/// in, so it holds the previous best.
	/// </summary>
	public StageRecord LastRecord { get; set; }

	#region Stats for final summary
	//distance stats
	private const int CHALLENGE_DAILY_RETRIES = 25;
	
	public uint Crashes { get { return crashes; } }
	public uint AlltimeCrashes { get { return alltimeCrashes; } }
	
	public float AlltimeFlightTime { get { return alltimeFlightTime; } }
	public float AlltimeDistance { get { return alltimeDistance; } }
	public float AlltimeLongestFlight { get { return alltimeLongestFlight; } }
	public float AlltimeDistanceWithoutCrashing { get { return alltimeDistanceWithoutCrashing; } }
	public float DistanceWithoutCrashing { get { return distanceWithoutCrashing; } }
	
	public int CoinsCollected { get { return coinsCollected; } }
	public int CheckpointsOpened { get { return checkpointsOpened; } }
	
	public float TotalDistance { get { return distanceTotal; } }
	public float FlightDistance { get { return distanceFlight; } }
	public float RecordDistance { get { return recordDistance; } }
	public uint RecordCrashes { get { return recordCrashes; } }
	public string CurrentStage { get { return currentStage; } }
	
	/// <summary>
	/// Straight-line distance from start to end point, set in SetStage; it never falls below 1, so
	/// the progress division in Update cannot divide by zero.
	/// </summary>
	public float LevelLength { get; private set; }
	public float LevelProgress { get; private set; }
	public float LevelDistanceToGo { get; private set; }

	#endregion

	public bool StageActive { get { return stageActive; } }
	/// <summary>
	/// True from a StageReset until StageFinished or the last checkpoint, while stageActive only
	/// covers the time the plane is actually flying.
	/// </summary>
	public bool InStage { get; private set; }
	public Vector3 LastCrashPosition { get { return lastCrashPosition; } }
	
	
	#region Variables
	private BubbleSignal _signal;
	private Vector3 startPoint;
	private Vector3 endPoint;
	
	private float distanceFlight;
	private float distanceTotal;
	/// <summary>
	/// The value of distanceTotal that has already been added to the all-time totals; Update adds
	/// only the difference between the two.
	/// </summary>
	private float countedDistance;
	
	private float alltimeDistance;
	private uint alltimeCrashes;
	private float alltimeFlightTime;
	private float alltimeLongestFlight;
	private float alltimeDistanceWithoutCrashing;
	
	private uint crashes;
	
	private string currentStage = "";
	
	private float distanceWithoutCrashing;
	
	private int coinsCollected = 0;
	private int checkpointsOpened = 0;
	
	/// <summary>
	/// On challenge stages this is the best distance for today, loaded by GetStageTries and raised
	/// on each crash.
	/// </summary>
	private float recordDistance;
	private uint recordCrashes;
	private uint sessionCount;
	
	/// <summary>
	/// Keyed by stage id; filled in LoadStats from StageManager's stages. StageRecord is a struct,
	/// so any change must be written back through the indexer.
	/// </summary>
	private Dictionary<string, StageRecord> stageRecords;
	/// <summary>
	/// Tells RestartFromCheckpoint to wipe the run's counters instead of counting a crash.
	/// </summary>
	private bool inFirstCheckpoint;
	private bool stageActive;
	
	private Vector3 previousPosition;
	private Vector3 lastCrashPosition;
	#endregion
	private static Statistics _instance;

	#region GETTER/SETTER/INSTANCE
	public static Statistics Instance()
	{
		return _instance;
	}

	public bool IsCrashed { get; set; }
	
	/// <summary>
	/// Every counted session is written to prefs at once, before the rest of the stats are saved.
	/// A session may be counted before LoadStats, so the count goes on from the saved one.
	/// </summary>
	public uint Sessions(bool add)
	{
		if( add )
		{
			sessionCount = (uint)HPlayerPrefs.GetInt("AlltimeSessions", (int)sessionCount) + 1;
			HPlayerPrefs.SetInt("AlltimeSessions", (int)sessionCount);
		}
		
		return sessionCount;
	}

	#endregion
	
	#region Public's
	public void WarpCheckpoint(float addToDistance = 999f, uint addToCrashes = 999)
	{
		distanceTotal += addToDistance;
		// countedDistance moves with distanceTotal so the jump is not added to the all-time totals on
		// the next frame.
		countedDistance = distanceTotal;
		crashes += addToCrashes;
		distanceWithoutCrashing = 0;
	}

	public void SetLastDistance(float distance)
	{
		this.distanceTotal = distance;
		this.countedDistance = distance;
	}

	public void SetSavedProgress(float distance, uint crashes, float distanceWithoutCrashing, bool firstCheckpoint)
	{
		this.distanceTotal = distance;
		this.countedDistance = this.distanceTotal;
		this.crashes = crashes;
		this.distanceWithoutCrashing = distanceWithoutCrashing;
		this.inFirstCheckpoint = firstCheckpoint;
	}
	#endregion


	/// <summary>
	/// The object outlives scene loads, and the most recent Awake owns the static instance.
	/// </summary>
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		if(Plane == null)
		{
			Debug.LogError("Need plane instance");
			Debug.Break();
		}

		_instance = this;

		stageRecords = new Dictionary<string, StageRecord>();

		IsCrashed = false;
		stageActive = false;
		InStage = false;

		_signal = new BubbleSignal(transform);

		LoadConfig();
	}

	/// <summary>
	/// Values already set on the component serve as defaults when GameConfig lacks an option.
	/// </summary>
	private void LoadConfig()
	{
		StarValueInCoins = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>("config.starValueInCoins", StarValueInCoins);
		for( int i = 0; i < MedalPercentages.Length; i++)
		{
			MedalPercentages[i] = RENROREX.Singleton<GameConfig>.Instance.GetOption<int>(string.Format("config.medalPercentages.medal{0}", i+1), MedalPercentages[i]);
		}
	}

	private void Update()
	{
		if(stageActive)
		{
			// The 2D copy drops z, so level progress is measured in the x/y plane only.
			Vector3 planePos = Plane.transform.position;
			Vector2 planePos2D = new Vector2(planePos.x,planePos.y);
			
			// In challenge stages distance is the offset from the start along one axis instead of
			// a running sum, and all-time distance is added on each crash rather than here.
			if(StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage).LevelType == StageType.Challenge)
			{
				alltimeFlightTime += Time.deltaTime;
				if(ChallegeMode.Instance!=null)
				{
					if(ChallegeMode.Instance.DownWards )
					{
						// With x pinned to the start, only vertical travel counts; for example,
						// start y = 10 and plane y = 4 gives distanceTotal 6, while any point
						// above the start gives 0.
						planePos.x = startPoint.x;
						
						if(planePos.y<startPoint.y)
							distanceTotal = Vector2.Distance(startPoint,planePos);
						else
							distanceTotal = 0.0f;
					}
					else if(ChallegeMode.Instance.upWards )
					{
						planePos.x = startPoint.x;
						
						if(planePos.y>startPoint.y)
							distanceTotal = Vector2.Distance(startPoint,planePos);
						else
							distanceTotal = 0.0f;
					}
					else if(ChallegeMode.Instance.sideWays)
					{
						planePos.y = startPoint.y;
						
						
						distanceTotal = Vector2.Distance(startPoint,planePos);
					}
				}
			}
			else
			{
				// Frame-to-frame 3D travel, so turns and climbs add to the total even when they
				// bring no progress toward the end point.
				float dist = Vector3.Distance(previousPosition, planePos);
				distanceTotal += dist;
				distanceFlight += dist;
				
				//Level%
				float levelProgressDistance = Mathf.Clamp(Vector2.Distance(new Vector2(startPoint.x, startPoint.y), planePos2D), 0.0f, LevelLength);
				LevelProgress = levelProgressDistance / LevelLength;
				LevelDistanceToGo = LevelLength - levelProgressDistance;
				
				// A difference of 0.01 or less is not added to the all-time totals, because
				// countedDistance is brought up to date below in every case.
				if(distanceTotal > countedDistance + 0.01f || distanceTotal < countedDistance - 0.01f)
				{
					float dif = distanceTotal - countedDistance;
					alltimeDistance += dif;
					distanceWithoutCrashing += dif;
					
					if(distanceFlight > alltimeLongestFlight)
					{
						alltimeLongestFlight = distanceFlight;
					}
					
					if(distanceWithoutCrashing > alltimeDistanceWithoutCrashing)
					{
						alltimeDistanceWithoutCrashing = distanceWithoutCrashing;
					}
				}
				
				countedDistance = distanceTotal;
				
				alltimeFlightTime += Time.deltaTime;
				
				previousPosition = Plane.transform.position;
			}
			
			
		}
	}

	/// <summary>
	/// SaveStats(stage) runs before the switch and stores the all-time values plus that stage's
	/// record. The indexer at the end throws if LoadStats has not added the stage. A missing end
	/// point gives a length of 0, which becomes 1000.
	/// </summary>
	private void SetStage(string stage, Vector3 stageStartPoint, Vector3 stageEndPoint)
	{
		SaveStats(stage);
		
		startPoint = stageStartPoint;
		endPoint = stageEndPoint;
		
		LevelLength = Vector3.Distance(endPoint, startPoint);
		if (LevelLength < 1) LevelLength = 1000.0f;
		
		currentStage = stage;
		
		recordCrashes = stageRecords[stage].crashes;
	}

	public bool StageRecordExists(string stage)
	{
		return stageRecords.ContainsKey(stage);
	}

	public StageRecord GetStageRecord(string stage)
	{
		if(!stageRecords.ContainsKey(stage))
		{
			Debug.LogError("GetStageRecord: stage " + stage + " not found!");
			// An unknown stage logs an error and returns an empty record with distance 0 and
			// crashes 0, and nothing is added to the dictionary.
			return new StageRecord();
		}

		return stageRecords[stage];
	}

	/// <summary>
	/// A distance of 2 is above the 1.0 threshold that GetStarCount treats as finished, and 0
	/// crashes wins the crash medal for any stage whose MedalCrashCount is 0 or more.
	/// </summary>
	public void SetFullStars()
	{
		foreach(KeyValuePair<string, StageInfo> entry in StageManager.Instance.Stages)
		{
			if(StageRecordExists(entry.Key))
			{
				StageRecord r = GetStageRecord(entry.Key);
				r.distance = 2.0f;
				r.crashes = 0;
				stageRecords[entry.Key] = r;
			}
		}

		SaveStats();
	}
	
	public void ResetAllStats()
	{
		ResetStats();
		
		alltimeCrashes = 0;
		alltimeDistance = 0.0f;
		alltimeFlightTime = 0.0f;
		alltimeLongestFlight = 0.0f;
		alltimeDistanceWithoutCrashing = 0.0f;
		coinsCollected = 0;
		checkpointsOpened = 0;
		
		// Each stage keeps its record, emptied to what LoadStats reads for a stage never played, so
		// the next stage start finds it.
		foreach (string stage in new List<string>(stageRecords.Keys))
		{
			stageRecords[stage] = new StageRecord() { crashes = uint.MaxValue };
		}
	}
	
	/// <summary>
	/// Clears only the current run's counters; all-time values and records are left alone.
	/// </summary>
	private void ResetStats()
	{
		distanceTotal = 0.0f;
		countedDistance = 0.0f;
		distanceFlight = 0.0f;
		crashes = 0;
	}

	public void LoadStats()
	{
		// The session count is read back here, so LoadStats must run before SaveStats, or the
		// saved count would be overwritten with an unloaded value.
		sessionCount = (uint)HPlayerPrefs.GetInt("AlltimeSessions", 0);
		alltimeCrashes = (uint)HPlayerPrefs.GetInt("AlltimeCrashes", 0);
		alltimeFlightTime = HPlayerPrefs.GetFloat("AlltimeFlightTime", 0f);
		alltimeDistance = HPlayerPrefs.GetFloat("AlltimeDistance", 0f);
		alltimeLongestFlight = HPlayerPrefs.GetFloat("AlltimeLongestFlight", 0f);
		alltimeDistanceWithoutCrashing = HPlayerPrefs.GetFloat("AlltimeDistanceWithoutCrashing", 0f);
		
		coinsCollected = 0;
		checkpointsOpened = 0;

		stageRecords.Clear();

		foreach(KeyValuePair<string, StageInfo> entry in StageManager.Instance.Stages)
		{
			string keyPrefix = string.Format( "Stage_{0}", entry.Key);
			StageRecord rec = new StageRecord()
			{
				crashes = (uint) HPlayerPrefs.GetInt(keyPrefix + "Crashes", -1),
				distance = HPlayerPrefs.GetFloat(keyPrefix + "Distance", 0f),
				flightTime = HPlayerPrefs.GetFloat(keyPrefix + "FlightTime", 0f),
				checkpoints = HPlayerPrefs.GetInt(keyPrefix + "Checkpoints", 0),
				checkpointsOpened = HPlayerPrefs.GetInt(keyPrefix + "CheckpointsOpened", 0),
				coins = HPlayerPrefs.GetInt(keyPrefix + "Coins", 0),
				coinsCollected = HPlayerPrefs.GetInt(keyPrefix + "CoinsCollected", 0)
			};
			// The run-wide coin and checkpoint totals are rebuilt as sums over all stage records.
			coinsCollected += rec.coinsCollected;
			checkpointsOpened += rec.checkpointsOpened;
			
			if(StageManager.Instance.GetStageInfo(entry.Key).LevelType == StageType.Challenge)
			{
				rec.challengeAlltimeDistance = HPlayerPrefs.GetFloat(keyPrefix + "ChallengeAllTimeDistance", 0f);
				rec.challengeTodayDistance = HPlayerPrefs.GetFloat(keyPrefix + "ChallengeTodayDistance", 0f);
			}
			
			if(StageManager.Instance.GetStageInfo(entry.Key).isBrandedLevel)
			{
				rec.brandedBonusCollected = Convert.ToBoolean( HPlayerPrefs.GetInt(keyPrefix + "BrandedBonusGiven", 0) );
			}

			stageRecords.Add(entry.Key, rec);

			// The record is added before this call, so a new day can zero its today distance in
			// both the dictionary and the prefs.
			if(StageManager.Instance.GetStageInfo(entry.Key).LevelType == StageType.Challenge)
			{
				GetStageTries(entry.Key);
			}
		}

		Utils.DebugLog(string.Format("Statistics: {0} stages initialized", stageRecords.Count));

		_signal.Dispatch(new StageRecordsLoaded());
	}

	/// <summary>
	/// An empty or unknown stage id saves every record. SaveRecord asks StageManager for each
	/// stage's info, so every key must be a stage StageManager knows.
	/// </summary>
	public void SaveStats(string saveStage = "")
	{
		HPlayerPrefs.SetInt("AlltimeSessions", (int)sessionCount);
		HPlayerPrefs.SetInt("AlltimeCrashes", (int)alltimeCrashes);
		HPlayerPrefs.SetFloat("AlltimeFlightTime", alltimeFlightTime);
		HPlayerPrefs.SetFloat("AlltimeDistance", alltimeDistance);
		HPlayerPrefs.SetFloat("AlltimeLongestFlight", alltimeLongestFlight);
		HPlayerPrefs.SetFloat("AlltimeDistanceWithoutCrashing", alltimeDistanceWithoutCrashing);

		if (saveStage != string.Empty && StageRecordExists(saveStage))
		{
			SaveRecord(GetStageRecord(saveStage), saveStage);
		}
		else
		{
			foreach(KeyValuePair<string, StageRecord> entry in stageRecords)
			{
				SaveRecord(entry.Value, entry.Key);
			}
		}
		
		HPlayerPrefs.Save();
	}

	private void SaveRecord(StageRecord r, string key)
	{
		string keyPrefix = string.Format( "Stage_{0}", key);
		// uint.MaxValue is stored as -1, which LoadStats casts back to uint.MaxValue.
		HPlayerPrefs.SetInt(keyPrefix + "Crashes", (int)r.crashes);
		HPlayerPrefs.SetFloat(keyPrefix + "Distance", r.distance);
		HPlayerPrefs.SetFloat(keyPrefix + "FlightTime", r.flightTime);
		HPlayerPrefs.SetInt(keyPrefix + "Checkpoints", r.checkpoints);
		HPlayerPrefs.SetInt(keyPrefix + "CheckpointsOpened", r.checkpointsOpened);
		HPlayerPrefs.SetInt(keyPrefix + "Coins", r.coins);
		HPlayerPrefs.SetInt(keyPrefix + "CoinsCollected", r.coinsCollected);
		
		if(StageManager.Instance.GetStageInfo(key).LevelType == StageType.Challenge)
		{
			HPlayerPrefs.SetFloat(keyPrefix + "ChallengeAllTimeDistance", r.challengeAlltimeDistance);
			HPlayerPrefs.SetFloat(keyPrefix + "ChallengeTodayDistance", r.challengeTodayDistance);
		}
		
		if(StageManager.Instance.GetStageInfo(key).isBrandedLevel)
		{
			HPlayerPrefs.SetInt(keyPrefix + "BrandedBonusGiven", Convert.ToInt16(r.brandedBonusCollected));
		}
	}
	

	/// <summary>
	/// Lower is better for both fields: a stored distance of 1 or less counts as never finished, so
	/// the run's distance is taken outright. Otherwise the smaller value wins; for example, a
	/// record of 350 and a run of 300 leave 300.
	/// </summary>
	private void UpdateStageStats()
	{
		StageRecord r = stageRecords[currentStage];

		LastRecord = r;

		r.distance = r.distance > 1.0f ? (r.distance < distanceTotal ? r.distance : distanceTotal) : distanceTotal;
		r.crashes = r.crashes < crashes ? r.crashes : crashes;
		stageRecords[currentStage] = r;
	}

	/// <summary>
	/// For example, a score of 12.5 becomes 1250, which gives 998750 points.
	/// </summary>
	public static long ScoreToSkynest(float score)
	{
		//multiply by 100 to keep two decimals in the score
		//because skynest doesn't support decimals
		return SkynestScoreOffset - (long) (score * 100);
	}

	/// <summary>
	/// Reverses ScoreToSkynest: 998750 gives (1000000 - 998750) / 100 = 12.5.
	/// </summary>
	public static float ScoreFromSkynest(long points)
	{
		return (SkynestScoreOffset - points) / 100f;
	}


	public static float ScoreFromSkynestChallenge(long points)
	{
		return points;
	}

	public static long ScoreToSkynestChallenge(float score)
	{
		// The fraction is truncated, so 123.9 is reported as 123.
		return (long)(score);
	}

	public static long ScoreToGC(float score)
	{
		return (long)(score);
	}

	public static float ScoreFromGC(long points)
	{
		return points;
	}
	#region SIGNALING

	/// <summary>
	/// Flight distance restarts at each checkpoint. The last checkpoint also ends tracking, so
	/// Update stops counting.
	/// </summary>
	private void NewCheckPoint(safezone zone)
	{
		distanceFlight = 0.0f;
		
		inFirstCheckpoint = zone.m_type == safezone.CheckpointType.First;
		
		if(zone.m_type == safezone.CheckpointType.Last)
		{
			stageActive = false;
			InStage = false;
		}
	}
	#endregion
	
	/// <summary>
	/// Collected coins are capped at the stage's coin count; for example, 12 collected of 10 is
	/// stored as 10. The stage is saved at once.
	/// </summary>
	public void SetCoinStats(string stageId, int coins, int coinsCollected)
	{
		StageRecord r = stageRecords[stageId];
		r.coins = coins;
		r.coinsCollected = coinsCollected;
		
		//make sure that the amounts don't exceed each others
		if(r.coinsCollected > r.coins)
			r.coinsCollected = r.coins;

		stageRecords[stageId] = r;
		
		SaveStats(stageId);
	}

	void SetBrandedBonusCollected(string stageId, bool collected)
	{
		StageRecord r = stageRecords[stageId];
		r.brandedBonusCollected = collected;
		stageRecords [stageId] = r;
		SaveStats (stageId);
	}
	
	/// <summary>
	/// An unknown stage id gets a fresh record holding only the checkpoint values.
	/// </summary>
	public void SetCheckpointStats(string stageId, int checkpoints, int checkpointsOpened)
	{
		if(StageRecordExists(stageId))
		{
			StageRecord r = stageRecords[stageId];
			r.checkpoints = checkpoints;
			r.checkpointsOpened = checkpointsOpened;
			stageRecords[stageId] = r;
		}
		else
		{
			StageRecord r = new StageRecord();
			r.checkpoints = checkpoints;
			r.checkpointsOpened = checkpointsOpened;
			stageRecords.Add(stageId, r);
		}

		SaveStats(stageId);
	}

	/// <summary>
	/// One star for a finished run (distance above 1), one if crashes are at most MedalCrashCount,
	/// and one if distance is at most MedalDistance. For example, medals of 2 crashes and 500
	/// distance against a record of 3 crashes and 480 give 2 stars. Challenge stages always give 0.
	/// </summary>
	public int GetStarCount(string stageId)
	{
		var info = StageManager.Instance.GetStageInfo(stageId);
		if(!StageRecordExists(stageId) || info.LevelType == StageType.Challenge)
		{
			return 0;
		}
		
		StageRecord r = GetStageRecord(stageId);
		int stars = 0;
		if(r.distance > 1.0f)
		{
			stars++;
			if(info.MedalCrashCount >= r.crashes) stars++;
			if(info.MedalDistance >= r.distance) stars++;
		}
		return stars;
	}

	/// <summary>
	/// Sums the same three stars over every stage with a record, skipping challenge stages and
	/// unfinished ones.
	/// </summary>
	public int GetStarCount()
	{
		int starsCollected = 0;
		foreach(KeyValuePair<string, StageInfo> entry in StageManager.Instance.Stages)
		{
			if(StageRecordExists(entry.Key))
			{
				StageRecord r = GetStageRecord(entry.Key);
				if(r.distance > 1.0f)
				{
					if(StageManager.Instance.GetStageInfo(entry.Key).LevelType == StageType.Challenge)
					{
						continue;
					}
					starsCollected ++;
					if(StageManager.Instance.GetStageInfo(entry.Key).MedalCrashCount >= r.crashes) starsCollected ++;
					if(StageManager.Instance.GetStageInfo(entry.Key).MedalDistance >= r.distance) starsCollected ++;
				}
			}
			
		}
		return starsCollected;
	}
	
	public void ReduceStageTry(string stageId)
	{
		// When no count is saved yet, the first call stores 25 - 1 = 24.
		HPlayerPrefs.SetInt(string.Format("Day_{0}{1}", stageId,"_count"), 
			HPlayerPrefs.GetInt(string.Format("Day_{0}{1}", stageId,"_count"), CHALLENGE_DAILY_RETRIES) -1);
	}
	
	/// <summary>
	/// Returns the tries left today and resets the counter on a new day. The first call for a stage
	/// only stores today's date and returns 25, leaving the count key to ReduceStageTry's default.
	/// </summary>
	public int GetStageTries(string stageId)
	{
		int challengeTries = CHALLENGE_DAILY_RETRIES;
		
		// Day_{id} holds the day of the year when the counter was last reset, and Day_{id}_year
		// its year. Day_{id}_count holds the tries left.
		string playerKey = string.Format("Day_{0}", stageId);
		if(HPlayerPrefs.HasKey(playerKey))
		{
			// The day and its year are compared; a save without the year counts as this year's.
			if(HPlayerPrefs.GetInt(playerKey,0) == DateTime.Now.DayOfYear && HPlayerPrefs.GetInt(playerKey+"_year", DateTime.Now.Year) == DateTime.Now.Year)
			{
				challengeTries = HPlayerPrefs.GetInt(playerKey+"_count", CHALLENGE_DAILY_RETRIES);
				if(StageManager.Instance.GetStageInfo(stageId).LevelType == StageType.Challenge)
				{
					recordDistance = HPlayerPrefs.GetFloat(string.Format("Stage_{0}ChallengeTodayDistance", stageId), 0.0f);
				}
			}
			else
			{
				HPlayerPrefs.SetInt(playerKey+"_count", CHALLENGE_DAILY_RETRIES);
				HPlayerPrefs.SetInt(playerKey, DateTime.Now.DayOfYear);
				HPlayerPrefs.SetInt(playerKey+"_year", DateTime.Now.Year);
				if(StageRecordExists(stageId))
				{
					StageRecord r = GetStageRecord(stageId);
					r.challengeTodayDistance = 0.0f;
					stageRecords[stageId] = r;
					HPlayerPrefs.SetFloat(string.Format("Stage_{0}ChallengeTodayDistance", stageId), 0.0f);
				}
			}
		}
		else
		{
			HPlayerPrefs.SetInt(playerKey, DateTime.Now.DayOfYear);
			HPlayerPrefs.SetInt(playerKey+"_year", DateTime.Now.Year);
		}
		return challengeTries;
	}
	
	/// <summary>
	/// Adds 10 to the tries left, counting from 25 when none are stored, so the first purchase
	/// gives 35. Prefs are saved at once.
	/// </summary>
	public void AddStageTries(string stageId)
	{			
		string playerKey = string.Format("Day_{0}_count", stageId);
		int p = HPlayerPrefs.GetInt(playerKey, CHALLENGE_DAILY_RETRIES);
		p+=10;
		HPlayerPrefs.SetInt(playerKey, p);
		HPlayerPrefs.Save();
	}

	public void Listen<T>(T message)
	{
		if(message is StageReset)
		{
			StageReset reset = message as StageReset;

			Vector3 startPos = reset.Info.StartPoint.transform.position;

			Vector3 endPos = startPos;
			if(reset.Info.EndPoint != null)
			{
				endPos = reset.Info.EndPoint.transform.position;
			}
			else if(reset.Info.LevelType != StageType.Challenge)
			{
				Debug.LogWarning("EndPos is missing for current stage, level progress will be invalid");
			}
			
			// ResetStats runs before SetStage, so SaveStats inside SetStage writes this stage's
			// record while the run counters are already zero.
			ResetStats();

			SetStage(reset.Info.SceneName, startPos, endPos);
			
			LevelProgress = 0;		
			distanceTotal = 0.0f;
			distanceFlight = 0.0f;
			
			// The crash-free run is banked in the all-time best before it is cleared for the new
			// stage.
			alltimeDistanceWithoutCrashing = alltimeDistanceWithoutCrashing > distanceWithoutCrashing ? alltimeDistanceWithoutCrashing : distanceWithoutCrashing;
			distanceWithoutCrashing = 0.0f;
			crashes = 0;
			
			inFirstCheckpoint = true;
			
			InStage = true;
		}
		else if(message is PlaneCrashed)
		{
			PlaneCrashed plCrash = message as PlaneCrashed;
			
			StageInfo currentStageInfo = StageManager.Instance.GetStageInfo(StageManager.Instance.CurrentStage);

			if(currentStageInfo.LevelType == StageType.Challenge)
			{
				//save highscore as record distance

				StageRecord r = GetStageRecord(StageManager.Instance.CurrentStage);
				//keep record on max of distanceTotal, from this stage's best today
				recordDistance = r.challengeTodayDistance;
				if(TotalDistance > RecordDistance)
				{
					recordDistance = TotalDistance;
				}

				if(recordDistance > r.challengeTodayDistance)
				{
					r.challengeTodayDistance = recordDistance;
				}
				
				// Only a new all-time best for this challenge is sent to the Social API and to
				// Skynest.
				if(recordDistance > r.challengeAlltimeDistance)
				{
					r.challengeAlltimeDistance = recordDistance;

					string boardName = Leaderboards.Instance.GetChallengeLeaderBoard(currentStageInfo.SceneName);
					Utils.DebugLog("ChallengeMode boardName = " + boardName);
					Social.ReportScore(ScoreToGC(TotalDistance), boardName, GCScoreCallback);

					SkynestLeaderboard.SubmitScore(new SkynestGameScore(Leaderboards.Instance.GetChallengeLeaderBoardMilenor(currentStageInfo.SceneName))
					                               {
						Points = ScoreToSkynestChallenge(TotalDistance)
					}, OnScorePosted, OnScoreError);
				}

				// Challenge distance is added to the all-time total here, once per crash, since
				// Update does not add it for challenge stages.
				alltimeDistance += TotalDistance;
				stageRecords[StageManager.Instance.CurrentStage] = r;

				ReduceStageTry(StageManager.Instance.CurrentStage);
			}

			stageActive = false;
			IsCrashed = true;
			
			// Crash counters rise for every stage type, after the challenge handling.
			crashes++;
			alltimeCrashes++;
			
			alltimeDistanceWithoutCrashing = alltimeDistanceWithoutCrashing > distanceWithoutCrashing ? alltimeDistanceWithoutCrashing : distanceWithoutCrashing;
			distanceWithoutCrashing = 0.0f;
			
			lastCrashPosition = plCrash.CrashPosition;
			
			SaveStats(StageManager.Instance.CurrentStage);
		}
		else if(message is CoinsSaved)
		{
			CoinsSaved coinsSaved = message as CoinsSaved;

			int count = coinsSaved.Count;

			// A count of zero or less changes nothing.
			if(count > 0)
			{
				StageRecord r = stageRecords[currentStage];
				r.coinsCollected += count;
				coinsCollected += count;
				stageRecords[currentStage] = r;
				
				// SetCoinStats caps the stage figure at its coin count and saves the stage.
				SetCoinStats(currentStage, r.coins, r.coinsCollected);
				SaveStats(currentStage);
			}
		}
		else if(message is CheckpointBought)
		{
			CheckpointBought checkBought = message as CheckpointBought;

			// Both the stage record and the run-wide total gain one opened checkpoint before
			// SetCheckpointStats saves them.
			StageRecord r = stageRecords[currentStage];
			r.checkpointsOpened++;
			checkpointsOpened++;
			stageRecords[currentStage] = r;
			
			SetCheckpointStats(currentStage, r.checkpoints, r.checkpointsOpened);
			
			//for stats: make sure that checkpointrestarting first one is saved
			
			inFirstCheckpoint = checkBought.Checkpoint.m_type == safezone.CheckpointType.First;
			
			SaveStats(currentStage);
		}
		else if(message is BrandedBonusCollected)
		{
			SetBrandedBonusCollected (StageManager.Instance.CurrentStage, true);
		}
		else if(message is CheckpointReached)
		{
			CheckpointReached checkpointReached = message as CheckpointReached;

			NewCheckPoint(checkpointReached.Checkpoint);
		}
		else if(message is RestartFromCheckpoint)
		{
			RestartFromCheckpoint restart = message as RestartFromCheckpoint;

			distanceFlight = 0.0f;

			// Restarting at the first checkpoint wipes the run. Elsewhere, a restart from the
			// pause menu counts as a crash, and a restart from any other menu state adds none
			// here.
			if(inFirstCheckpoint)
			{
				crashes = 0;
				distanceFlight = 0f;
				distanceTotal = 0f;
			}
			else if(restart.State == UIController.MenuState.Pause)
			{
				crashes++;
				alltimeCrashes++;
				alltimeDistanceWithoutCrashing = alltimeDistanceWithoutCrashing > distanceWithoutCrashing ? alltimeDistanceWithoutCrashing : distanceWithoutCrashing;
			}

			distanceWithoutCrashing = 0.0f;
			
			SaveStats();
		}
		else if(message is PlaneReset)
		{
			PlaneReset planReset = message as PlaneReset;

			// Setting previousPosition to the new position means the teleport is not counted as
			// flown distance on the next frame.
			previousPosition = planReset.Position;
			
			IsCrashed = false;
		}
		else if(message is PlaneStartsFlying)
		{
			stageActive = true;
			IsCrashed = false;
		}
		else if(message is LoadedSave)
		{
			LoadedSave save = message as LoadedSave;

			stageActive = save.StageActive;
			distanceTotal = save.StageDistance;
			// countedDistance is kept in step so the restored distance is not added to the
			// all-time totals again.
			countedDistance = distanceTotal;
			distanceFlight = save.FlightDistance;
			crashes = (uint)save.Crashes;
		}
		else if(message is StageFinished)
		{
			alltimeDistanceWithoutCrashing = alltimeDistanceWithoutCrashing > distanceWithoutCrashing ? alltimeDistanceWithoutCrashing : distanceWithoutCrashing;
			distanceWithoutCrashing = 0.0f;

			// Read before UpdateStageStats merges this run, so it tells whether the stage was
			// finished in an earlier run.
			var stageWasCompleted = GetStageRecord(CurrentStage).distance > 0;

			InStage = false;

			UpdateStageStats();
			SaveStats();

			StageManager.Instance.StagePassed(stageWasCompleted);

			if(StageManager.Instance.CurrentStage == StageManager.Instance.LastStageOfTheGame)
			{
				_signal.Dispatch(new LastStagePassed(true));
			}

			var cStageInfo = StageManager.Instance.GetStageInfo(CurrentStage);
			var boardName = cStageInfo.SceneName;

			// Challenge stages submit the raw distance; other stages use the inverted
			// ScoreToSkynest points.
			SkynestLeaderboard.SubmitScore(new SkynestGameScore(boardName)
			{
				Points = (cStageInfo.LevelType == StageType.Challenge ?
					Convert.ToInt64(TotalDistance) : ScoreToSkynest(TotalDistance))
			}, OnScorePosted, OnScoreError);

			// NOTE: Don't post scores for special stages for now as they can not complete sensibly easily...
			if(!cStageInfo.SpecialStage && !stageWasCompleted)
				SocialLeaderboard.Instance.PostScore(boardName);
		}
	}

	void OnScorePosted()
	{
		Utils.DebugLog("Statistics:: OnScorePosted, went ok");
	}
	
	void OnScoreError(SkynestLeaderboard.Error error)
	{
		Utils.DebugLog("Statistics:: OnScoreError, " + error.ToString());
	}

	void GCScoreCallback(bool succeeded)
	{
		Utils.DebugLog("Statistics:: GCScoreCallback, succeeded = " + succeeded);
	}

	/// <summary>
	/// Value type: a copy read from the dictionary must be stored back for changes to persist. A
	/// crashes value of uint.MaxValue means no result yet, and a distance of 1 or less means the
	/// stage was not finished.
	/// </summary>
	public struct StageRecord
	{
		public float distance;
		public uint crashes;
		public float flightTime;
		public bool finished;
		public int checkpoints;
		public int checkpointsOpened;
		public int coins;
		public int coinsCollected;
		public float challengeAlltimeDistance;
		public float challengeTodayDistance;
		public bool brandedBonusCollected;
	}
}
