// Stand-in for the publisher SDK's leaderboard server (SkynestLeaderboard, SkynestGameScore,
// MilenorLeaderboard, MilenorLeaderboardScore), written for this project. The server is kept in
// memory: each board keeps the best score (the most points) of each account, and a fetch returns a
// board's scores ranked, most points first. Answers come on a later frame; with no network
// (Application.internetReachability NotReachable) they are NetworkError.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkynestGameScore
{
	internal readonly string m_leaderboard;

	public SkynestGameScore(string leaderboardName)
	{
		m_leaderboard = leaderboardName;
	}

	public long Points { get; set; }
	public string AccountId { get; internal set; }
}

public class SkynestLeaderboard
{
	public enum Error
	{
		NetworkError
	}

	// The boards by name, each with its scores by account id.
	internal static readonly Dictionary<string, Dictionary<string, SkynestGameScore>> s_boards = new Dictionary<string, Dictionary<string, SkynestGameScore>>();

	// Sends the signed-in user's score to the score's board.
	public static void SubmitScore(SkynestGameScore score, Action success, Action<Error> error)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			LaterFrame.Run(() => error(Error.NetworkError));
			return;
		}
		Dictionary<string, SkynestGameScore> board;
		if (!s_boards.TryGetValue(score.m_leaderboard, out board))
		{
			board = new Dictionary<string, SkynestGameScore>();
			s_boards[score.m_leaderboard] = board;
		}
		string account = MilenorIdentity.getSharedAccountId();
		SkynestGameScore best;
		if (!board.TryGetValue(account, out best) || score.Points > best.Points)
		{
			best = new SkynestGameScore(score.m_leaderboard);
			best.Points = score.Points;
			best.AccountId = account;
			board[account] = best;
		}
		LaterFrame.Run(success);
	}
}

public class MilenorLeaderboardScore
{
	public SkynestGameScore Score { get; internal set; }
	// 1 for the most points.
	public int Rank { get; internal set; }
}

public class MilenorLeaderboard
{
	public enum Error
	{
		NetworkError
	}

	// The scores of the given accounts on a board (of every account when none is given), ranked.
	public static void FetchScores(string[] accountIds, string category, string leaderboardName, Action<List<MilenorLeaderboardScore>> success, Action<Error> error)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			LaterFrame.Run(() => error(Error.NetworkError));
			return;
		}
		List<SkynestGameScore> scores = new List<SkynestGameScore>();
		Dictionary<string, SkynestGameScore> board;
		if (SkynestLeaderboard.s_boards.TryGetValue(leaderboardName, out board))
		{
			foreach (SkynestGameScore s in board.Values)
			{
				if (accountIds.Length == 0 || Array.IndexOf(accountIds, s.AccountId) >= 0)
				{
					scores.Add(s);
				}
			}
		}
		scores.Sort((a, b) => b.Points.CompareTo(a.Points));
		List<MilenorLeaderboardScore> ranked = new List<MilenorLeaderboardScore>();
		foreach (SkynestGameScore s in scores)
		{
			MilenorLeaderboardScore entry = new MilenorLeaderboardScore();
			entry.Score = s;
			entry.Rank = ranked.Count + 1;
			ranked.Add(entry);
		}
		LaterFrame.Run(() => success(ranked));
	}
}
