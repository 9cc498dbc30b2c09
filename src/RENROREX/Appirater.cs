using System;
using System.Globalization;
using UnityEngine;

namespace RENROREX
{
	/// <summary>
	/// Asks the player to rate the app once it is due: enough days since the first launch, enough
	/// uses (launches and returns to the foreground) and enough significant events, all counted in
	/// prefs; after "remind later" it asks again once the reminding days have passed. The question is
	/// the device's dialog; here it is printed to standard output and answered "remind later".
	/// </summary>
	public static class Appirater
	{
		private const string FirstUseDateKey = "AppiraterFirstUseDate";
		private const string UseCountKey = "AppiraterUseCount";
		private const string EventCountKey = "AppiraterSignificantEventCount";
		private const string ReminderDateKey = "AppiraterReminderRequestDate";

		private static string m_appId;
		private static int m_daysUntilPrompt;
		private static int m_usesUntilPrompt;
		private static int m_eventsUntilPrompt;
		private static int m_daysBeforeReminding;

		public static event Action DidDeclineToRate;
		public static event Action DidOptToRate;
		public static event Action DidOptToRemindLater;

		/// <summary>
		/// Starts afresh: every condition at zero and no handlers, so a second start does not answer
		/// twice.
		/// </summary>
		public static void Init()
		{
			m_appId = string.Empty;
			m_daysUntilPrompt = 0;
			m_usesUntilPrompt = 0;
			m_eventsUntilPrompt = 0;
			m_daysBeforeReminding = 0;
			DidDeclineToRate = null;
			DidOptToRate = null;
			DidOptToRemindLater = null;
		}

		public static void SetAppId(string appId)
		{
			m_appId = appId;
		}

		public static void SetDaysUntilPrompt(int days)
		{
			m_daysUntilPrompt = days;
		}

		public static void SetUsesUntilPrompt(int uses)
		{
			m_usesUntilPrompt = uses;
		}

		public static void SetSignificantEventsUntilPrompt(int events)
		{
			m_eventsUntilPrompt = events;
		}

		public static void SetTimeBeforeReminding(int days)
		{
			m_daysBeforeReminding = days;
		}

		public static void AppLaunched()
		{
			Count(UseCountKey);
			AskIfDue();
		}

		public static void AppEnteredForeground()
		{
			Count(UseCountKey);
			AskIfDue();
		}

		public static void UserDidSignificantEvent(bool canPromptForRating)
		{
			Count(EventCountKey);
			if (canPromptForRating)
			{
				AskIfDue();
			}
		}

		/// <summary>
		/// The first thing counted dates the first use.
		/// </summary>
		private static void Count(string key)
		{
			if (!PlayerPrefs.HasKey(FirstUseDateKey))
			{
				SetDate(FirstUseDateKey);
			}
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
			PlayerPrefs.Save();
		}

		private static void SetDate(string key)
		{
			PlayerPrefs.SetString(key, DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}

		private static double DaysSince(string key)
		{
			return (DateTime.Now - new DateTime(long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture))).TotalDays;
		}

		private static void AskIfDue()
		{
			if (DaysSince(FirstUseDateKey) < m_daysUntilPrompt
				|| PlayerPrefs.GetInt(UseCountKey, 0) < m_usesUntilPrompt
				|| PlayerPrefs.GetInt(EventCountKey, 0) < m_eventsUntilPrompt
				|| (PlayerPrefs.HasKey(ReminderDateKey) && DaysSince(ReminderDateKey) < m_daysBeforeReminding))
			{
				return;
			}

			Debug.Log("Rate this app (store id " + m_appId + ")? If you enjoy it, please take a moment to rate it. [Rate it now] [No, thanks] [Remind me later]");
			Debug.Log("Answer: Remind me later");
			SetDate(ReminderDateKey);
			if (DidOptToRemindLater != null)
			{
				DidOptToRemindLater();
			}
		}
	}
}
