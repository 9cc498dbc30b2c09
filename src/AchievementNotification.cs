/*
 * Reacts to AchievementCompleted messages by playing this object's sound when SFX are enabled and
 * starting the trophy animation, if a trophy is set.
 */
using RENROREX.Signals;
using UnityEngine;

public class AchievementNotification : MonoBehaviour, RENROREX.Signals.IChainListener
{
	
	public tk2dUISpriteAnimator trophy;
	
	private void ShowNotification(RENROREX.Achievements.Achievement ach){
		// Settings.Instance() is checked for null first, so no sound plays when no settings object
		// exists.
		if (Settings.Instance() != null && Settings.Instance().SfxEnabled) audio.Play();
		if (trophy != null)
		{
			trophy.GetComponent<tk2dUISpriteAnimator>().Play();
		}
	}

	public void Listen<T>(T message)
	{
		if (message is AchievementCompleted)
		{
			var complMessage = message as AchievementCompleted;

			ShowNotification(complMessage.CompletedAchievement);
		}
	}
}
