using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using RENROREX.Signals;

public class Leaderboards : MonoBehaviour
{
	/// <summary>
	/// Seconds a fetched board stays fresh before GetScores queues a new fetch.
	/// </summary>
	private const float scoreRefreshTime = 60.0f;

	private bool namesLoaded = false;
    private Dictionary<string, string> challengeModeName;
	private Dictionary<string, string> challengeModeNameMilenor;

	private BubbleSignal _signal;
	private Action friendsRefreshed;

	// STATIC function that clients use to get access to the Leaderboards object
	public static Leaderboards Instance { get; private set; }
	
	// OBSERVERS
	public bool CurrentlyFetching { get; private set; }
	public bool IsAvailable {
		get {
			// Only checks device reachability, not whether the leaderboard services respond.
			return !(Application.internetReachability == NetworkReachability.NotReachable);
		}
	}
	
	public bool NamesLoaded { get { return namesLoaded; } }
	
	private void Awake() {
		Instance = this;

      challengeModeName = new Dictionary<string, string>();
	  	challengeModeNameMilenor = new Dictionary<string, string>();

      challengeModeName.Add("Challenge00", "CgkIqaKcxrcDEAIQGg");
      challengeModeName.Add("Challenge01", "CgkIqaKcxrcDEAIQGQ");
      challengeModeName.Add("Challenge02", "CgkIqaKcxrcDEAIQFw");
      challengeModeName.Add("Challenge03", "CgkIqaKcxrcDEAIQGA");

	  	challengeModeNameMilenor.Add("Challenge00", "Challenge4");
	  	challengeModeNameMilenor.Add("Challenge01", "Challenge3");
	  	challengeModeNameMilenor.Add("Challenge02", "Challenge1");
	  	challengeModeNameMilenor.Add("Challenge03", "Challenge2");

		gcUsernameMap = new Dictionary<string, string>();
		fetchRequests = new Queue<FetchRequest>();
		
		leaderboards = new Dictionary<BoardType, Dictionary<string, Leaderboard>>();
		
		_signal = new BubbleSignal(transform);
		
		// A friends refresh forces the next GetScores call to refetch, so friend names get
		// re-resolved.
		friendsRefreshed = () => {
			forceUpdate = true;
			_signal.Dispatch<SocialFriendsRefreshed>(new SocialFriendsRefreshed());
		};
		MilenorFriendsStore.Refreshed += friendsRefreshed;
	}

	private void OnDestroy() {
		MilenorFriendsStore.Refreshed -= friendsRefreshed;
	}

	private void SendSignal(object t) { _signal.Dispatch<object>(t); }

	/// <summary>
	/// Matches against the mapped values, so callers must pass an already translated board name,
	/// not a scene name.
	/// </summary>
	private bool IsChallengeLeaderBoard(string challengeName) 
	{
		if(challengeModeNameMilenor.ContainsValue(challengeName))
			return true;
		else
			return false;
	}
  
	public string GetChallengeLeaderBoardMilenor(string sceneName)
    {
		if (challengeModeNameMilenor.ContainsKey(sceneName))
		{
			return challengeModeNameMilenor[sceneName];
		}
		Utils.DebugLogWarning("LeaderBoard::GetChallengeLeaderBoardMilenor() Leaderboard Id for " + sceneName + " cannot be found");
		// Unknown scenes fall back to the scene name itself as the board id.
		return sceneName;
    }

  	public string GetChallengeLeaderBoard(string sceneName)
    {
      if (challengeModeName.ContainsKey(sceneName))
      {
        return challengeModeName[sceneName];
      }
	  Utils.DebugLogWarning("Leaderboard:: leaderboard Id for " + sceneName + " cannot be found");
      return sceneName;
    }

	public string GetNameForGCUser(string id) {
		// Locked because the user-load callback fills this map; returns null until a name load has
		// finished.
		lock(gcUsernameMap) {
			if (!namesLoaded || !gcUsernameMap.ContainsKey(id))
				return null;
			return gcUsernameMap[id];
		}
	}

	// Struct that holds information for a user score
	public struct LeaderboardScore : System.IComparable<LeaderboardScore>
	{
		public float Score;
		public string Name;
		public int Rank;
		public bool IsPlayer;

		public LeaderboardScore(float score, string name, int rank, bool isplayer = false) {
			Score = score;
			Name = name;
			Rank = rank;
			IsPlayer = isplayer;
		}

		/// <summary>
		/// Sorting orders by rank only, so equal ranks keep no defined order among themselves.
		/// </summary>
		public int CompareTo(LeaderboardScore rhs) {
			return Rank.CompareTo(rhs.Rank);
		}
	}

	private struct FetchRequest
	{
		public string stageId;
		public BoardType type;

		public FetchRequest(string stage, BoardType type)
		{
			stageId = stage;
			this.type = type;
		}
	}

	// Available boards
	public enum BoardType { Friends, Global, Local }

	// Struct that maintains a list of scores for a certain stage
	public struct Leaderboard
	{
		public string stageId;
		public List<LeaderboardScore> Scores;
		public float FetchTime;
	}
	
	private Dictionary<BoardType, Dictionary<string, Leaderboard>> leaderboards;
	private Dictionary<string, string> gcUsernameMap;
	private Queue<FetchRequest> fetchRequests;
	
	// MAIN ACCESSOR FUNCTION

	// Fetch scores from one type of leaderboard
	// If the scores are not available it will start fetching and then return null
	// Scores that are requested more than once within a certain timeframe are fetched from memory
	bool forceUpdate = false;
	public List<LeaderboardScore> GetScores(string stage, BoardType type, out bool startedFetching) {
		startedFetching = false;

		if (leaderboards.ContainsKey(type)) {
			Dictionary<string, Leaderboard> sl = leaderboards[type];
			// Serves from cache only if not forced and fetched within the last 60 seconds, e.g.
			// fetched at 100s is served until 160s.
			if (!forceUpdate && sl.ContainsKey(stage) && sl[stage].FetchTime+scoreRefreshTime>Time.realtimeSinceStartup) {
				// Friend names are resolved on every read so they follow the latest friends store,
				// not the names stored at fetch time.
				if(type == BoardType.Friends) {
					List<LeaderboardScore> scores = new List<LeaderboardScore>();
					foreach(LeaderboardScore score in sl[stage].Scores) {
						// Default label for a friend with no entry in the friends store.
						string displayName = Localizer.Instance.Resolve("STR_SRC51", null, null).translation;
						if(score.IsPlayer)
							displayName = Localizer.Instance.Resolve("STR_SRC50", null, null).translation;
						else {
							MilenorUser friend = MilenorFriendsStore.GetFriend(score.Name);
							if(friend != null) {
								displayName = friend.GetName(MilenorUser.UserType.Social);
							}
						}

						scores.Add(new LeaderboardScore(score.Score, displayName, score.Rank, score.IsPlayer));
					}

					scores.Sort(); // the ranks needs to be resorted
					return scores;
				} else {
					return sl[stage].Scores;
				}
			}
		}

		// Reached on a cache miss or a forced update; callers get null and should wait for the
		// fetch success signal. A forced update drops the cached board so that it is fetched again.
		if (forceUpdate && leaderboards.ContainsKey(type))
			leaderboards[type].Remove(stage);
		StartFetchingScores(stage, type);
		startedFetching = true;
		// Cleared here so a single friends refresh causes only one refetch.
		forceUpdate = false;

		return null;
	}
  
	public bool IsScoresAvailable(string stage, BoardType type)
	{
		if (leaderboards.ContainsKey(type))
		{
			Dictionary<string, Leaderboard> sl = leaderboards[type];
			if (sl.ContainsKey(stage) && sl[stage].FetchTime + scoreRefreshTime > Time.realtimeSinceStartup)
			{
				return true;
			}
		}
		return false;
	}
	
	// FETCHING
	
	private void StartFetchingScores(string stage, BoardType type) {
		fetchRequests.Enqueue(new FetchRequest(stage, type));
        ProcessFetchRequests();
	}
    
	private void ProcessFetchRequests()
	{
        // Runs one request at a time; the fetch callbacks call back in to start the next queued
        // one.
        while (!CurrentlyFetching && fetchRequests.Count > 0)
        {
			FetchRequest request = fetchRequests.Dequeue();
			// Skips duplicates that were queued while an earlier identical request was in flight.
			if (IsScoresAvailable(request.stageId, request.type))
			{
				Utils.DebugLog("ProcessFetchRequest: scores for stage " + request.stageId + " " + request.type + " already available, ignoring fetch request");
			}
			else
			{
				SendSignal(new LeaderboardFetchStart(request.stageId, request.type));
				CurrentlyFetching = true;
				currentFetchRequest = request;
				switch (request.type)
				{
				case BoardType.Friends:
					MilenorLeaderboard.FetchScores(new string[0], "level", request.stageId, FetchSuccess, FetchError);
					Utils.DebugLog("Fetching milenor score for stage " + request.stageId);
					// Returns with CurrentlyFetching set; the loop resumes from FetchSuccess or
					// FetchError.
					return;
				case BoardType.Global:
					Utils.DebugLog("fetching game center scores");
					ILeaderboard lb = Social.CreateLeaderboard();
					lb.id = request.stageId;
					lb.LoadScores(result => {
						if (result)
						{
							GameCenterScoresFetched(lb.scores);
						}
						else
						{
							FetchError(MilenorLeaderboard.Error.NetworkError);
						}
					});
					return;
				default:
					Debug.LogError("leaderboard type " + request.type + " not implemented yet");
					// Unsupported types, such as Local, are dropped without a signal and the loop
					// moves on to the next request.
					CurrentlyFetching = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Callbacks read this to know which stage and board the result belongs to, which is why only
	/// one fetch may run at once.
	/// </summary>
	FetchRequest currentFetchRequest;
	
	// Process result of fetching game center scores
	// Creates a Leaderboard struct and then raises event that can be used for updating gui 
	void GameCenterScoresFetched(IScore[] scores) {

		Utils.DebugLog("Finished fetching gamecenter score for stage " + currentFetchRequest.stageId);
		
		Leaderboard lb = new Leaderboard();
		lb.Scores = new List<LeaderboardScore>();
		lb.stageId = currentFetchRequest.stageId;
		lb.FetchTime = Time.realtimeSinceStartup;

		// Ensure that the leaderboard dictionary contain a list for this type of board
		if (!leaderboards.ContainsKey(currentFetchRequest.type))
			leaderboards.Add(currentFetchRequest.type, new Dictionary<string, Leaderboard>());
		Dictionary<string, Leaderboard> map = leaderboards[currentFetchRequest.type];
		
		// Starts an asynchronous name load; names may not be ready when the board is stored, so
		// GetNameForGCUser can still return null.
		LoadUsersInScores(scores);

		bool replacedLocalPlayer = false;
		List<LeaderboardScore> boardScores = new List<LeaderboardScore>();
		foreach(IScore score in scores) {
			// The player's server entry is dropped and replaced by the local record, or removed if
			// no local distance exists.
			if(score.userID == Social.localUser.id) {
				// this score is the current player, show the local saved score instead
				Statistics.StageRecord record = Statistics.Instance().GetStageRecord(currentFetchRequest.stageId);
				if(record.distance > 0.0f) {
					Utils.DebugLog("Local user score replacing gc score");
					// Rank 1 is only a placeholder; ranks are renumbered after sorting by score.
					boardScores.Add(new LeaderboardScore(record.distance, score.userID, 1, true));
					replacedLocalPlayer = true;
				}
			} else {
				boardScores.Add(new LeaderboardScore(Statistics.ScoreFromGC(score.value), score.userID, score.rank));
			}
		}
		
		// If local player wasn't on the list at all and this user has a local record
		// then add him on now
		if(!replacedLocalPlayer) {
			Statistics.StageRecord record = Statistics.Instance().GetStageRecord(currentFetchRequest.stageId);			
			if(record.distance > 0.0f) {
				boardScores.Add(new LeaderboardScore(record.distance, Social.localUser.id, 1, true));
			}
		}
		
		// RELOAD SCORE MAP AND EXCHANGE USER ID'S WITH NAMES
		// Sorted by score, so the local record takes its place among the others.
		boardScores.Sort((a, b) => b.Score.CompareTo(a.Score));
		
		// Ranks become 1..n in sorted order, hiding gaps or duplicates in server ranks.
		int rank = 1;
		foreach(LeaderboardScore entry in boardScores) {
			lb.Scores.Add(new LeaderboardScore(entry.Score, entry.Name, rank++, entry.IsPlayer));
		}
		
		// INSERT THE LEADERBOARD
		if (map.ContainsKey(currentFetchRequest.stageId)) {
			map.Remove(currentFetchRequest.stageId);
		}
		map.Add(currentFetchRequest.stageId, lb);
		
		CurrentlyFetching = false;
		SendSignal(new LeaderboardFetchSuccess(currentFetchRequest.stageId, currentFetchRequest.type));

		ProcessFetchRequests();
	}
	
	private void FetchSuccess(List<MilenorLeaderboardScore> list) {
		Utils.DebugLog("Finished fetching milenor score for stage " + currentFetchRequest.stageId);
		
		Leaderboard lb = new Leaderboard();
		lb.Scores = new List<LeaderboardScore>();
		lb.stageId = currentFetchRequest.stageId;
		lb.FetchTime = Time.realtimeSinceStartup;
		
		// Challenge boards and the world map score with a different conversion from points.
		bool isChallenge = ( IsChallengeLeaderBoard(lb.stageId) || lb.stageId == "WorldMap");

		// Ensure that the leaderboard dictionary contain a list for this type of board
		if (!leaderboards.ContainsKey(currentFetchRequest.type))
			leaderboards.Add(currentFetchRequest.type, new Dictionary<string, Leaderboard>());
		Dictionary<string, Leaderboard> map = leaderboards[currentFetchRequest.type];
	
		List<LeaderboardScore> boardScores = new List<LeaderboardScore>();
		foreach(MilenorLeaderboardScore score in list) {
			bool isPlayer = false;
			
			string name = Localizer.Instance.Resolve("STR_SRC51", null, null).translation;
			if(score.Score.AccountId == MilenorIdentity.getSharedAccountId()) {
				name = Localizer.Instance.Resolve("STR_SRC50", null, null).translation;
				isPlayer = true;
			} else {
				// Friends entries store the account id as the name; GetScores turns it into a
				// display name on read.
				name = score.Score.AccountId;
			}

			float displayScore = isChallenge? Statistics.ScoreFromSkynestChallenge(score.Score.Points):Statistics.ScoreFromSkynest(score.Score.Points);

			// Server ranks are kept as they are, unlike the Game Center path which renumbers them.
			boardScores.Add(new LeaderboardScore(displayScore, name != null?name:Localizer.Instance.Resolve("STR_SRC51", null, null).translation, score.Rank, isPlayer));
		}
		
		// RELOAD SCORE MAP AND EXCHANGE USER ID'S WITH NAMES
		boardScores.Sort(); // the ranks needs to be resorted
		lb.Scores.AddRange(boardScores);
	
		// INSERT THE LEADERBOARD
		if (map.ContainsKey(currentFetchRequest.stageId)) {
			map.Remove(currentFetchRequest.stageId);
		}
		map.Add(currentFetchRequest.stageId, lb);
		
		CurrentlyFetching = false;
		SendSignal(new LeaderboardFetchSuccess(currentFetchRequest.stageId, currentFetchRequest.type));

		ProcessFetchRequests();
	}
	
	/// <summary>
	/// A failed fetch stores nothing, so the next GetScores retries.
	/// </summary>
	private void FetchError(MilenorLeaderboard.Error error) {
		CurrentlyFetching = false;
		SendSignal(new LeaderboardFetchFailed());

		ProcessFetchRequests();
	}
	
	void LoadUsersInScores(IScore[] scores) {
		// Cleared so readers wait for this load; set again at once when every id is already known.
		namesLoaded = false;

		List<string> ids = new List <string>();
		foreach(IScore score in scores) {
			if(!gcUsernameMap.ContainsKey(score.userID))
				ids.Add(score.userID);
		}
		
		if(!gcUsernameMap.ContainsKey(Social.localUser.id))
			ids.Add(Social.localUser.id);
		
		Utils.DebugLog("LoadUserNames: need to load " + ids.Count + " usernames");
		
		string[] userIds = ids.ToArray();
		if(userIds.Length == 0) { // nothing to load, all usernames are in map already
			namesLoaded = true;
			return;
		}
		
		Social.LoadUsers(userIds, (IUserProfile[] users) => {
			lock(gcUsernameMap) {
				for(int i=0;i<users.Length;i++) {
					IUserProfile gcUSer = users[i];
					// Removed and added so a changed user name replaces the old one without a
					// duplicate key error.
					if(gcUsernameMap.ContainsKey(gcUSer.id))
						gcUsernameMap.Remove(gcUSer.id);
					
					gcUsernameMap.Add(gcUSer.id, gcUSer.userName);
				}
			}
			
			namesLoaded = true;
		});
	}
}
