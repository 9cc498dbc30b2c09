using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is global, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on an empty world with its own save folder.
/// </summary>
public static class Fresh
{
	public static string World()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
		Player.Reset();
		// The game's signal roots outlive the engine's world; left over, their order would decide
		// who hears a signal first.
		typeof(RENROREX.Signals.SignalRoot).GetField("root", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// So do the leaderboard server's scores, where one test's best would outrank the next one's.
		((System.Collections.IDictionary)typeof(SkynestLeaderboard).GetField("s_boards", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		return folder;
	}

	/// <summary>
	/// What the game prints (the stand-ins' events, the engine's movies and links) while it plays.
	/// </summary>
	public static string Printed(Action play)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			play();
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	/// <summary>
	/// A new player's game, started through the host's scenes up to the first screen of play.
	/// </summary>
	public static string Game()
	{
		string folder = World();
		Scenes.Start();
		return folder;
	}

	/// <summary>
	/// Puts the plane at rest at (x, y) and lets it fly (or fall) for the given time.
	/// </summary>
	public static void Drop(float x, float y, float seconds)
	{
		GameObject plane = GameObject.Find("Cplane");
		plane.transform.position = new Vector3(x, y, -5f);
		plane.transform.rotation = Quaternion.identity;
		plane.rigidbody2D.velocity = Vector2.zero;
		Player.Run(seconds);
	}

	public static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}
}
