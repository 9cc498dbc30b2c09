// Stand-in for the Unity engine (UnityEngine.dll), written for this project: Social, the Game
// Center / Play Games front. No service is here, so the local user is never signed in and every call
// answers false or nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		string userID { get; }
		long value { get; }
		int rank { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		IScore[] scores { get; }
		void LoadScores(Action<bool> callback);
	}

	class LocalUser : ILocalUser
	{
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			// Calls the callback with false, and with no null check. Unity's default local
			// platform calls it only when it is not null, and in the editor it signs the user in
			// and reports true.
			callback(false);
		}
	}

	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }

		public void ReportProgress(Action<bool> callback)
		{
			callback(false);
		}
	}

	class Leaderboard : ILeaderboard
	{
		public string id { get; set; }
		public IScore[] scores { get { return new IScore[0]; } }

		public void LoadScores(Action<bool> callback)
		{
			callback(false);
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static readonly ILocalUser s_localUser = new LocalUser();

		public static ILocalUser localUser
		{
			get { return s_localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(false);
		}

		public static IAchievement CreateAchievement()
		{
			return new SocialPlatforms.Achievement();
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new SocialPlatforms.Leaderboard();
		}

		public static void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
		{
			callback(new IUserProfile[0]);
		}

		public static void ShowLeaderboardUI()
		{
		}

		public static void ShowAchievementsUI()
		{
		}
	}
}
