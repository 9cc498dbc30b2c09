/*
 * Persistent per-NotifyType counter of pending notifications, read by Notify badges through
 * Instance. Completed achievements raise the MenuAchievementReady count and collected rewards
 * lower it, and a type shows while its count is above zero.
 */
using UnityEngine;
using System.Collections.Generic;
using RENROREX.Signals;

public class NotifyManager : MonoBehaviour, IChainListener
{	
	static NotifyManager _instance;
	Dictionary<Notify.NotifyType, int> notifications = new Dictionary<Notify.NotifyType, int>();
	
	public static NotifyManager Instance() {
		return _instance;
	}

	void Awake () {
		// Only these two types have counters. ShowNotification returns false for any other type,
		// and AddNotification or RemoveNotification on one throws KeyNotFoundException.
		notifications.Add(Notify.NotifyType.MenuAchievementReady, 0);
		notifications.Add(Notify.NotifyType.NewLevel, 0);
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}
	
	public bool ShowNotification (Notify.NotifyType type)
	{
		return notifications.ContainsKey(type) && notifications[type] > 0 ? true : false;
	}
	
	public void AddNotification(Notify.NotifyType type)
	{
		notifications[type] ++;
	}
	
	public void RemoveNotification(Notify.NotifyType type)
	{
		notifications[type] --;
	}
		
	public void Listen<T>(T message) {
		if(message is AchievementCompleted)
		{
			notifications[Notify.NotifyType.MenuAchievementReady]++;
		}
		else if(message is AchievementRewardCollected)
		{
			notifications[Notify.NotifyType.MenuAchievementReady]--;
		}
	}
}
