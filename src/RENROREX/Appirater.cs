using System;
using System.Globalization;
using UnityEngine;

namespace RENROREX
{
	/// <summary>
	/// Asks the player to rate the app once it is due: enough days since the first launch, enough
	/// uses (launches and returns to the foreground) and enough significant events, all counted in
	/// prefs; after "remind later" it asks again once the reminding days have passed, after "rate" or
	/// "no" never again. The question is the device's dialog; here a stand-in for it prints the question
	/// to standard output and waits for the player's answer, which the host hands to Answer.
	/// </summary>
	public static class Appirater
	{
		private const string FirstUseDateKey = "AppiraterFirstUseDate";
		private const string UseCountKey = "AppiraterUseCount";
		private const string EventCountKey = "AppiraterSignificantEventCount";
		private const string ReminderDateKey = "AppiraterReminderRequestDate";
		private const string AnsweredKey = "AppiraterRatedOrDeclined";

		private static string m_appId;
		private static int m_daysUntilPrompt;
		private static int m_usesUntilPrompt;
		private static int m_eventsUntilPrompt;
		private static int m_daysBeforeReminding;
		private static bool m_asking;

		public static event Action DidDeclineToRate;
		public static event Action DidOptToRate;
		public static event Action DidOptToRemindLater;

		/// <summary>
		/// Starts afresh: every condition at zero, no handlers and no question waiting, so a second
		/// start does not answer twice.
		/// </summary>
		public static void Init()
		{
			m_asking = false;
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
			if (m_asking || PlayerPrefs.HasKey(AnsweredKey)
				|| DaysSince(FirstUseDateKey) < m_daysUntilPrompt
				|| PlayerPrefs.GetInt(UseCountKey, 0) < m_usesUntilPrompt
				|| PlayerPrefs.GetInt(EventCountKey, 0) < m_eventsUntilPrompt
				|| (PlayerPrefs.HasKey(ReminderDateKey) && DaysSince(ReminderDateKey) < m_daysBeforeReminding))
			{
				return;
			}

			m_asking = true;
			Debug.Log("Rate this app (store id " + m_appId + ")? If you enjoy it, please take a moment to rate it. Answers: rate (Rate it now), no (No, thanks), later (Remind me later)");
		}

		/// <summary>
		/// The player's answer to the waiting question: "rate", "no" or "later". False when no
		/// question waits or the answer is none of these.
		/// </summary>
		public static bool Answer(string answer)
		{
			if (!m_asking || (answer != "rate" && answer != "no" && answer != "later"))
			{
				return false;
			}
			m_asking = false;
			Action handler;
			if (answer == "later")
			{
				SetDate(ReminderDateKey);
				handler = DidOptToRemindLater;
			}
			else
			{
				PlayerPrefs.SetInt(AnsweredKey, 1);
				PlayerPrefs.Save();
				handler = answer == "rate" ? DidOptToRate : DidDeclineToRate;
			}
			if (handler != null)
			{
				handler();
			}
			return true;
		}
	}
}
