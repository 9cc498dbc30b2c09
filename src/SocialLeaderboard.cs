/*
 * Shows a friends leaderboard on the world map and posts the player's progress to it. While the UI
 * is in the world map state, Update polls every two seconds. It asks Leaderboards for the friends
 * scores only when the device is online and the friends service is available and connected. Once a
 * result arrives without a new fetch starting, the next poll moves two minutes out. Each score
 * name gets one avatar object, which later results update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SocialLeaderboard : MonoBehaviour
{
	public const string MAP_LEADERBOARD_NAME = "WorldMap";
	const int avatarSize = 200;

	GameObject avatarBase;

	static SocialLeaderboard _instance;
	public static SocialLeaderboard Instance { get { return _instance; } }

	/// <summary>
	/// Realtime moment before which Update does not poll; starting at zero lets the first world map
	/// frame poll at once.
	/// </summary>
	float checkTime = 0;

	/// <summary>
	/// One avatar per score name, so a name seen again updates its avatar instead of spawning
	/// another.
	/// </summary>
	Dictionary<string,SocialAvatar> avatarObjects;


	void Start()
	{
		_instance = this;
		avatarBase = Resources.Load("SocialAvatar") as GameObject;
		avatarObjects = new Dictionary<string, SocialAvatar>();
	}

	void Update()
	{
		if(UIController.Instance.CurrentState != UIController.MenuState.WorldMap)
			return;

		if(checkTime < Time.realtimeSinceStartup)
		{
			checkTime = Time.realtimeSinceStartup + 2;
			if(Application.internetReachability != NetworkReachability.NotReachable 
			&& SocialFriends.Instance.IsAvailable 
				&& SocialFriends.Instance.IsConnected)
			{
				GetScores();
			}
		}
	}

	void GetScores()
	{
		Utils.DebugLog("SocialLeaderboard:: GetScores, from WorldMap");
		bool fetchCalled = false;
		// When fetchCalled comes back true, the fetch has only started, so the two-second poll
		// stays in place and a later poll reads the results.
		List<Leaderboards.LeaderboardScore> scores = Leaderboards.Instance.GetScores(MAP_LEADERBOARD_NAME, Leaderboards.BoardType.Friends, out fetchCalled);
		if(fetchCalled)
		{
			Utils.DebugLog("SocialLeaderboard : GetScores, Started fetching scores");
		}
		else
		{
			checkTime = Time.realtimeSinceStartup + 120;
			Utils.DebugLog("SocialLeaderboard:: GetScores, Fetched scores, " + scores.Count + " scores available");
			foreach(Leaderboards.LeaderboardScore score in scores)
			{
				Utils.DebugLog("Score name = "+ score.Name + " ,IsPlayer " + score.IsPlayer + " , Score" + score.Score);
				// A score without a name has no key in the avatar table, so it is skipped.
				if(score.Name == null)
					continue;
				
				{
					if(avatarObjects.ContainsKey(score.Name))
					{
						Utils.DebugLog("Update score for " + score.Name);
						avatarObjects[score.Name].SetScore(score);
					}
					else
					{
						Utils.DebugLog("Create score for " + score.Name);
						GameObject avatarObj = Instantiate(avatarBase) as GameObject;
						SocialAvatar avatarScript = avatarObj.GetComponent<SocialAvatar>();
						avatarScript.SetScore(score);

						avatarObjects.Add(score.Name,avatarScript);
					}
				}
			}
		}
	}
	/// <summary>
	/// data is a local file path; the coroutine waits for the load, then builds a sprite with a
	/// centred pivot over the fixed 200 by 200 area and turns the renderer on.
	/// </summary>
	public IEnumerator WaitForAvatar(string data,SpriteRenderer avatarObj)
	{
		Utils.DebugLog("SocialLeaderboard:: WaitForAvatar StartFecthing :: " + data);
		WWW avatarWWW = new WWW("file://" + data );
		yield return avatarWWW;

		Texture2D texture = new Texture2D(avatarSize,avatarSize, TextureFormat.DXT1, false);
		avatarWWW.LoadImageIntoTexture(texture);
		avatarObj.sprite = Sprite.Create( texture, new Rect(0, 0, avatarSize,avatarSize), new Vector2(0.5f,0.5f) );
		avatarObj.enabled = true;
		Utils.DebugLog("SocialLeaderboard:: WaitForAvatar EndFecthing :: " + data);
	}


	public void PostScore(string stageName)
	{
		if(!SocialFriends.Instance.IsAvailable || !SocialFriends.Instance.IsConnected)
			return;

		SkynestGameScore score = new SkynestGameScore(MAP_LEADERBOARD_NAME);
		// StageNumber is the zero-based position given to normal stages along the chain, so the
		// third normal stage posts 2.
		score.Points = System.Convert.ToInt64(StageManager.Instance.GetCurrentStageHangar().StageNumber);
		Utils.DebugLog("SocialLeaderboard:: PostScore to WorldMap value = " + score.Points );
		SkynestLeaderboard.SubmitScore (score, OnScorePosted, OnScoreError);
	}

	void OnScorePosted ()
	{
		Utils.DebugLog("SocialLeaderboard:: OnScorePosted, went ok");
	}
	
	void OnScoreError (SkynestLeaderboard.Error error)
	{

		Utils.DebugLog("SocialLeaderboard:: OnScoreError, " + error.ToString());
	}
}
