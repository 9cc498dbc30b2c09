/*
 * Shows or hides this object's SpriteRenderer as a badge for one NotifyType, starting hidden. When
 * a menu becomes visible, it asks NotifyManager whether its type has pending items. Coin
 * regeneration messages show the regen badges and collection hides them, and achievement messages
 * update the achievement badge.
 */
using UnityEngine;
using RENROREX.Signals;

public class Notify : MonoBehaviour, IChainListener
{
	public enum NotifyType
	{
		MenuRegenReady,
		ShopRegenReady,
		MenuAchievementReady,
		NewLevel
	}
	
	public NotifyType type;
	
	void Awake () {
		ShowNotification(false);
	}

	public void ShowNotification (bool enable)
	{
		GetComponent<SpriteRenderer>().enabled = enable;
	}
	
	public void Listen<T>(T message) {
		if(message is MenuVisible)
		{
			ShowNotification(NotifyManager.Instance().ShowNotification(type));
		}
		else if((message is CoinsRegeneratedCollect || message is CoinsRegenerated) &&
				(type==NotifyType.MenuRegenReady||type==NotifyType.ShopRegenReady))
		{
			ShowNotification(message is CoinsRegeneratedCollect ? false : true);
		}
		else if(message is AchievementCompleted && type==NotifyType.MenuAchievementReady)
		{
			ShowNotification(true);
		}
		else if(message is AchievementRewardCollected && type==NotifyType.MenuAchievementReady)
		{
			ShowNotification(NotifyManager.Instance().ShowNotification(type));
		}
	}
}
