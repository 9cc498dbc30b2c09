using UnityEngine;

/// <summary>
/// A friend on the world map. The friend's map score is the number of the stage they have reached
/// (SocialLeaderboard.PostScore), so the avatar sits at that stage's hangar.
/// </summary>
public class SocialAvatar : MonoBehaviour
{
	/// <summary>
	/// Moves the avatar to the hangar of the scored stage; it is hidden while no normal stage has
	/// that number.
	/// </summary>
	public void SetScore(Leaderboards.LeaderboardScore score)
	{
		Hangar hangar = null;
		foreach (Hangar h in StageManager.Instance.StageHangar.Values)
		{
			if (!h.StageInfo.SpecialStage && h.StageNumber == (int)score.Score)
			{
				hangar = h;
			}
		}

		gameObject.SetActive(hangar != null);
		if (hangar != null)
		{
			transform.parent = hangar.transform;
			transform.localPosition = new Vector3(1f, 1f, -5f);
		}
	}
}
