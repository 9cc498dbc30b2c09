/*
 * Static helpers shared across the game: assertions that log and pause the editor, debug-only
 * logging, stage title text, word wrapping, and time and distance formatting.
 */
using System;
using UnityEngine;

public static class Utils
{
	public static void Assert(bool cond)
	{
		Assert(cond, null);
	}
	
	public static float GetiOSVersion()
	{
		return -1f;
	}
	
	/// <summary>
	/// A failed check logs an error and calls Debug.Break, which pauses play in the editor; with a
	/// null message, nothing is quoted after the prefix.
	/// </summary>
	public static void Assert(bool cond, string message)
	{
		if (!cond)
		{
			var quotedMessage = "";
			if (message != null)
			{
				quotedMessage = string.Format("'{0}'", message);
			}
			
			Debug.LogError(string.Format("Assert failed! {0}", quotedMessage));
			Debug.Break();
		}
	}
	
	public static void DebugLog(string message)
	{
		// Logs only in development builds, while DebugLogWarning below always logs.
		if(Debug.isDebugBuild)
		{
			Debug.Log(message);
		}
	}
	
	public static void DebugLogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	/// <summary>
	/// Writes the localized stage title into the mesh. Challenge stages get the bare name, boss
	/// stages are prefixed with the hangar's visible name, and every other type is prefixed with
	/// the one-based stage number, so StageNumber 0 reads "1. Name".
	/// </summary>
	public static void SetStageName(TextMesh mesh, TextMeshParameters meshParams, StageInfo info, string stageID)
	{
		var stageName = Localizer.FormatTextMesh(mesh, meshParams, info.StageName);
		switch (info.LevelType)
		{
		case StageType.Boss:
			mesh.text = string.Format("{0}. {1}", StageManager.Instance.GetStageHangar(stageID).VisibleStageName, stageName.translation);
			break;
		case StageType.Challenge:
			mesh.text = stageName.translation;
			break;
		case StageType.Normal:
		case StageType.Treasure:
		default:
			mesh.text = string.Format("{0}. {1}", StageManager.Instance.GetStageHangar(stageID).StageNumber + 1, stageName.translation);
			break;
		}
	}
		
	/// <summary>
	/// Greedy word wrap on spaces. Every word is appended after a space, so the first line's length
	/// count includes a leading space that the final Substring removes. Example with "ab cd" and 4:
	/// " ab" fits, " ab cd" (6) does not, the result becomes " ab\ncd" and is returned as "ab\ncd".
	/// </summary>
	public static string ResolveTextSize(string input, int lineLength)
	{
		string[] words = input.Split(' ');
				
		string result = "";
		
		string line = "";
				
		// For each new line that needs to be added.
			foreach (var word in words) {
				string extendedLine = line + " " + word;
				if (extendedLine.Length > lineLength) {
					result = result + line + "\n";
					line = word;
				} else {
					line = extendedLine;
				}
			}

			//final line
			result += line;
		return result.Substring(1, result.Length - 1);
	}
	
    /// <summary>
    /// More than one whole day is shown as a day count; exactly one day is folded into the hours,
    /// e.g. 90000 s gives "25:00:00".
    /// </summary>
    public static string FormatTime(float timer)
    {
        var time = TimeSpan.FromSeconds(timer);

        if (time.Days > 1)
        {
            return string.Format("{0} days", time.Days);
        }
        return string.Format("{0:D2}:{1:D2}:{2:D2}",
                             time.Days > 0 ? time.Days * 24 + time.Hours : time.Hours,
                             time.Minutes,
                             time.Seconds);
    }
	
	public static string DistanceFormat(float distance)
	{
		// Rounds to a whole number with no decimals, e.g. 12.6 becomes "13".
		return string.Format("{0:0}", distance);
	}
}
