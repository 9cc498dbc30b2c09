/*
 * Shows a per-stage or world-map leaderboard, friends or global, as a scrolling list of
 * instantiated row prefabs. ShowMenu sets the stage name and always starts with the friends board.
 * SetActiveLeaderboard clears the old rows, swaps the background and calls UpdateLeaderboard,
 * which builds rows, shows a no-network or no-profile panel, or shows a spinner while scores are
 * fetched. In the waiting cases it sets periodicCheck, and Update retries about once a second
 * until a board can be built. A SocialFriendsRefreshed event rebuilds the friends board, and the
 * invite button sends a Facebook app request with result popups.
 */
using UnityEngine;
using System.Collections.Generic;
using RENROREX.Signals;

public class ScreenLeaderboards : MenuBase, IChainListener
{
	/// <summary>
	/// Per board type: the alternating row prefabs and the background sprite.
	/// </summary>
	public struct Prefabs
	{
		public UnityEngine.Object prefabOdd;
		public UnityEngine.Object prefabEven;
		public Sprite background;
	}
	
	public GameObject container;
	public GameObject noFacebookProfile;
	public GameObject noNetworkConnection;
	public GameObject inviteFacebook;
	public tk2dUIScrollableArea scrollable;
	
	/// <summary>
	/// Filled in Awake with entries for Friends and Global only.
	/// </summary>
	private Dictionary<Leaderboards.BoardType, Prefabs> boardPrefabs;
	
	public UnityEngine.Object leaderboardPrefabGlobalOdd;
	public UnityEngine.Object leaderboardPrefabGlobalEven;
	public UnityEngine.Object leaderboardPrefabFriendsOdd;
	public UnityEngine.Object leaderboardPrefabFriendsEven;
	public UnityEngine.Object leaderboardPrefabPlayer;
	public Sprite spriteGlobalBG;
	public Sprite spriteFriendsBG;
	public SpriteRenderer bgRenderer;
	public tk2dSpriteAnimator progress;
	public TextMesh textStageName;
	public TextMeshParameters textStageNameParams;
	
	/// <summary>
	/// Stage key for the board. The value "WorldMap" selects the overall progress board instead of
	/// a single stage.
	/// </summary>
	public string CurrentStage
	{
		get;
		set;
	}
	
	private Leaderboards.BoardType currentType;
	
	public Leaderboards.BoardType BoardType
	{
		get { return currentType; }
		set { currentType = value; }
	}
	
	public override void Awake()
	{
		this._signal = new BubbleSignal(this.transform);
		
		// Cache
		textStageNameParams = new TextMeshParameters(textStageName);
		
		boardPrefabs = new Dictionary<Leaderboards.BoardType, Prefabs>();
		
		Prefabs p = new Prefabs();
		
		p.prefabEven = leaderboardPrefabFriendsEven;
		p.prefabOdd = leaderboardPrefabFriendsOdd;
		p.background = spriteFriendsBG;
		boardPrefabs.Add(Leaderboards.BoardType.Friends, p);
		
		// Prefabs is a struct, so Add stored a copy, and overwriting p's fields here leaves the
		// Friends entry unchanged.
		p.prefabEven = leaderboardPrefabGlobalEven;
		p.prefabOdd = leaderboardPrefabGlobalOdd;
		p.background = spriteGlobalBG;
		boardPrefabs.Add(Leaderboards.BoardType.Global, p);
		
		ourState = UIController.MenuState.Leaderboards;
		currentType = Leaderboards.BoardType.Friends;
		
		base.Awake();
	}
	
	public override void Update()
	{
		base.Update();
		
		// The spinner is advanced by hand using real elapsed time, which Time.timeScale does not
		// affect, so it keeps animating while the game is paused.
		if (progressDisplayed)
		{
			float t = Time.realtimeSinceStartup;
			float dt = t - progressTime;
			progressTime = t;
			
			progress.UpdateAnimation(dt);
		}
		
		// The global board retries unconditionally; the friends board retries only once the social
		// service is available and connected. The flag is cleared before the call, and
		// UpdateLeaderboard sets it again if it still has to wait.
		if (periodicCheck && checkTime < Time.realtimeSinceStartup)
		{
			// Once every second if we are waiting for network to be up or get connected
			checkTime = Time.realtimeSinceStartup + 1.0f;
			
			if (currentType == Leaderboards.BoardType.Global)
			{
				periodicCheck = false;
				SetActiveLeaderboard(Leaderboards.BoardType.Global);
			}
			else if (currentType == Leaderboards.BoardType.Friends && SocialFriends.Instance.IsAvailable && SocialFriends.Instance.IsConnected)
			{
				periodicCheck = false;
				SetActiveLeaderboard(Leaderboards.BoardType.Friends);
			}
		}
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		Buttons.Disable();
		scrollable.allowSwipeScrolling = true;
		
		// When the stage is "WorldMap", this becomes a progress board with no stage name and level
		// numbers in the score column.
		isProgressBoard = CurrentStage == "WorldMap";
		
		if (isProgressBoard)
		{
			textStageName.text = string.Empty;
		}
		else
		{
			StageInfo info = StageManager.Instance.GetStageInfo(CurrentStage);
			Utils.SetStageName(textStageName, textStageNameParams, info, CurrentStage);
		}
		
		// Start up with fetching the friends board always.
		SetActiveLeaderboard(Leaderboards.BoardType.Friends);
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		
		Buttons.Enable();
		
		HideProgress();
	}
	
	public override void PushedToBackground()
	{
		base.PushedToBackground();
		scrollable.allowSwipeScrolling = false;
	}
	
	private void ShowProgress()
	{
		progressDisplayed = true;
		progressTime = Time.realtimeSinceStartup;
		
		progress.gameObject.SetActive(true);
		progress.Play();
		
		inviteFacebook.SetActive(false);
	}
	
	private void HideProgress()
	{
		progressDisplayed = false;
		progress.gameObject.SetActive(false);
		
		inviteFacebook.SetActive(true);
	}
	
	private bool periodicCheck;
	private float checkTime;
	
	private bool progressDisplayed;
	private float progressTime;
	
	/// <summary>
	/// Builds the rows for one board type, or leaves a status panel up. The checks run in this
	/// order: no network and no cached scores shows the no-network panel; friends without an
	/// available, connected social service shows the no-profile panel; a fetch still running shows
	/// the spinner; a global board whose names are not loaded yet waits. Each of these sets
	/// periodicCheck so Update calls back in about a second. Rows are instantiated only after all
	/// four checks pass.
	/// </summary>
	private void UpdateLeaderboard(Leaderboards.BoardType type)
	{
		Utils.DebugLog("UpdateLeaderboard " + type.ToString() + " isConnected " + SocialFriends.Instance.IsConnected);
		
		noNetworkConnection.SetActive(false);
		noFacebookProfile.SetActive(false);
		periodicCheck = false;
		// Recorded before any early return, so the retry in Update knows which board to ask for.
		currentType = type;
		
		// If no data available and no net, we cant show a board.
		if (Application.internetReachability == NetworkReachability.NotReachable 
		 && !Leaderboards.Instance.IsScoresAvailable(CurrentStage, type))
		{
			Utils.DebugLog("Updateleaderboard no network connection");
			noNetworkConnection.SetActive(true);
			inviteFacebook.SetActive(false);
			periodicCheck = true;
			return;
		}
		
		if (type == Leaderboards.BoardType.Friends)
		{
			if (!SocialFriends.Instance.IsAvailable || !SocialFriends.Instance.IsConnected)
			{
				Utils.DebugLog("Updateleaderboard social not available");
				HideProgress();
				container.SetActive(false);
				inviteFacebook.SetActive(false);
				noFacebookProfile.SetActive(true);
				periodicCheck = true;
				return;
			}
		}
		
		
		inviteFacebook.SetActive(true);
		
		// FETCH FROM LEADERBOARDS
		Utils.DebugLog("Updateleaderboard fetching stage scores");
		bool fetching = false;
		
		string leaderboardId = string.Empty;
		
		if (isProgressBoard)
		{
			leaderboardId = "WorldMap";
		}
		else
		{
			StageInfo info = StageManager.Instance.GetStageInfo(CurrentStage);
			// Challenge stages use a separate board id derived from the scene name; normal stages
			// use the scene name itself.
			leaderboardId = info.LevelType == StageType.Challenge 
							? Leaderboards.Instance.GetChallengeLeaderBoardMilenor(info.SceneName)
							: info.SceneName;
				
		}
		
		// GetScores reports through fetching whether a request is still running, and in that case
		// the returned list is not read.
		List<Leaderboards.LeaderboardScore> scores = Leaderboards.Instance.GetScores(leaderboardId, type, out fetching);
		
		if (fetching)
		{
			Utils.DebugLog("Started fetching scores");
			ShowProgress();
			periodicCheck = true;
			return;
		}
		else if (type == Leaderboards.BoardType.Global && !Leaderboards.Instance.NamesLoaded)
		{
			Utils.DebugLog("Scores fetched but usernames still loading...");
			periodicCheck = true;
			return;
		}
		
		periodicCheck = false;
		HideProgress();
		
		Utils.DebugLog("Fetched scores, " + scores.Count + " scores available");
		
		int index = 0;
			
		// Rows start at this local position inside the container and step down 0.9 units each, and
		// contentLength grows by the same amount. Ten rows give 9.0, plus 3.0 of padding, for a
		// scroll length of 12.0.
		Vector3 leaderboardPositionVector = new Vector3(8.0f, -0.45f, -5.0f);
		float contentLength = 0.0f;
		
		if (!boardPrefabs.ContainsKey(currentType))
		{
			Debug.LogError("Missing prefabs for board type " + currentType.ToString());
		}
		
		Prefabs prefabs = boardPrefabs[currentType];
		
		foreach(Leaderboards.LeaderboardScore score in scores)
		{
			GameObject instance = null;
			
			if (score.IsPlayer)
			{
				instance = Instantiate(leaderboardPrefabPlayer) as GameObject;
			}
			else
			{
				// The player's row always uses the player prefab, but index still advances for it.
				// With the player at index 1, rows 0 and 2 therefore both use the even prefab.
				instance = Instantiate(index % 2 == 0 ? prefabs.prefabEven : prefabs.prefabOdd) as GameObject;
			}
			
			index++;
			
			
			instance.transform.parent = container.transform;
			instance.transform.localPosition = leaderboardPositionVector;
			
			foreach (TextMesh t in instance.GetComponentsInChildren<TextMesh>())
			{
				switch(t.name)
				{
					// For global board we need to load the real name from GC SocialManager.
					case "textHandle":
						string name = score.Name;
						if (currentType == Leaderboards.BoardType.Global)
						{
							name = Leaderboards.Instance.GetNameForGCUser(score.Name);
							if (name == null)
							{
								name = score.Name;
							}
						}
						// Names longer than 25 characters are cut to 25 plus "...", so a
						// 30-character name shows as 28 characters.
						if (name.Length > 25)
						{
							t.text = name.Substring(0, 25) + "...";
						}
						else
						{
							t.text = name;
						}
						break;
						
					case "textRank":
						t.text = string.Format("{0}", score.Rank);
						break;
						
					case "textScore":
						// Stage boards show two decimals, so a score of 12.5 appears as 12.50.
						t.text = isProgressBoard 
							? string.Format("{0}", score.Score + 1.0f) // First level is shown as level 1 and not zero.
							: string.Format("{0:0.00}", score.Score);
						break;
				}
			}
			
			leaderboardPositionVector.y -= 0.9f;
			contentLength += 0.9f;
		}
		
		// The last little spacer.
		leaderboardPositionVector.y -= 0.9f;
		
		// Update content length of containing thing.
		scrollable.ContentLength = contentLength + 3.0f;
		 
		container.SetActive(true);
	}
	
	private void SetActiveLeaderboard(Leaderboards.BoardType type)
	{
		// Removes every child except the invite object. Destroy takes effect at the end of the
		// frame, so the children are still there while this loop indexes them.
		for (int i = 0; i < container.transform.childCount; i++)
		{
			if (container.transform.GetChild(i).gameObject != inviteFacebook)
			{
				Destroy(container.transform.GetChild(i).gameObject);
			}
		}
		
		// Throws for a type with no entry, since Awake registers only Friends and Global.
		Prefabs prefabs = boardPrefabs[type];
		
		// Background affected.
		bgRenderer.sprite = prefabs.background;
		
		UpdateLeaderboard(type);
	}
		
	/// <summary>
	/// Every path returns true. The connect button only starts the connection; the board is rebuilt
	/// later by the periodic check or a SocialFriendsRefreshed event.
	/// </summary>
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch(menuItem.name)
		{
			case "buttonInviteFB":
				SkynestSocialManager.SendAppRequest(
				new AppRequest() { 
					message = Localizer.Instance.Resolve("STR_SRC39").translation, 
					title	= Localizer.Instance.Resolve("STR_SRC40").translation, 
					userIds = new string[] { string.Empty },
					userInteractionMode = AppRequest.UserInteractionMode.PROMPT_CONFIRMATION_SUGGESTED 
				}, 
				SocialService.SOCIAL_SERVICE_FACEBOOK, 
				OnAppRequestSuccess, OnAppRequestError);
				break;
			case "buttonConnectFB":
				SocialFriends.Instance.Connect();
				break;
			// An item named box_alphabg leaves this screen through Controller.PopState.
			case "box_alphabg":
				Controller.PopState();
				return true;
		}
		return true;
	}
	
#region app request callbacks
	
	/// <summary>
	/// On success, shows a confirmation popup and dispatches InviteToFacebook through the signal
	/// created in Awake.
	/// </summary>
	private void OnAppRequestSuccess(SocialService service)
	{
		Utils.DebugLog("ScreenLeaderboards.OnAppRequestSuccess:: " + service);
		
		// Show pop up success
		Controller.ShowPopUp("STR_SRC2");
		
		// Notify that an invite was sent.
		_signal.Dispatch(new InviteToFacebook());
	}
	
	/// <summary>
	/// Only the FAILED error shows a popup; other error values are only logged.
	/// </summary>
	private void OnAppRequestError(SkynestSocialManager.RequestError error, SocialService service)
	{
		Utils.DebugLog("ScreenLeaderboards.OnAppRequestError:: " + service + " error = " + error);
		
		// Show pop up error
		if (error == SkynestSocialManager.RequestError.FAILED)
		{
			Controller.ShowPopUp("STR_SRC3");	
		}
	}
#endregion app request callbacks
	
	private List<Leaderboards.LeaderboardScore> GenerateDummyScores()
	{
		List<Leaderboards.LeaderboardScore> scores = new List<Leaderboards.LeaderboardScore>();
		for (int i = 0; i < 100; i++)
		{
			scores.Add(new Leaderboards.LeaderboardScore(10 * i, string.Format("PENA{0}", i+1), i+1, false));
		}
		
		scores.Sort();
		
		return scores;
	}
	
	private BubbleSignal _signal;
	
	private bool isProgressBoard = false;
	
	#region IChainListener implementation
	/// <summary>
	/// Only SocialFriendsRefreshed is handled, and it switches to the friends board even if the
	/// global board is showing.
	/// </summary>
	public void Listen<T>(T e)
	{
		if (e is SocialFriendsRefreshed)
		{
			SetActiveLeaderboard(Leaderboards.BoardType.Friends);	
		}
	}
	#endregion
}
