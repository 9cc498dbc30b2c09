/*
 * Drives the game from standard input in place of the engine's loop. It sets a default data
 * folder, then builds and settles the scenes through Scenes.Start, then maps each input line to
 * one host action until a quit is requested or input ends. key, pause and resume call Player.Frame
 * after acting, and click does so through Scenes.Click. hold and release only set the touch, and
 * wait hands its seconds to Player.Run.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the game. It loads the intro scene, runs frames, and reads
/// commands from standard input until quit.
/// </summary>
public static class Program
{
	const string Usage = "commands: hold, release, click NAME, key Escape, pause, resume, answer rate|no|later, wait SECONDS, show, quit";

	public static int Main(string[] args)
	{
		// An unset or empty GAME_DATA_DIR becomes the gamedata folder under the current directory,
		// and this is set before Scenes.Start runs.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Directory.GetCurrentDirectory(), "gamedata"));
		}
		Scenes.Start();
		Console.WriteLine(Usage);

		string line;
		while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// The split gives at most two parts: the command and the rest of the line. So "click
			// buttonLoad" gives click and buttonLoad, and an argument may hold spaces.
			string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			string argument = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "hold":
					Scenes.Touch(true);
					break;
				case "release":
					Scenes.Touch(false);
					break;
				case "click":
					if (!Scenes.Click(argument))
					{
						Console.WriteLine("No button " + argument + " to touch here; " + Scenes.Buttons());
					}
					break;
				case "key":
					KeyCode key;
					// Enum.TryParse is case-sensitive here, so "key Escape" works and "key escape"
					// is reported as unknown.
					if (Enum.TryParse(argument, out key))
					{
						Player.PressKey(key);
						Player.Frame();
					}
					else
					{
						Console.WriteLine("Unknown key " + argument);
					}
					break;
				case "pause":
				case "resume":
					Player.ApplicationPause(words[0] == "pause");
					Player.Frame();
					break;
				case "answer":
					if (!RENROREX.Appirater.Answer(argument))
					{
						Console.WriteLine("No rating question to answer " + argument + " here");
					}
					break;
				case "wait":
					float seconds;
					// Invariant culture reads "0.5" the same whatever the system's culture.
					if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					{
						Player.Run(seconds);
					}
					else
					{
						Console.WriteLine("wait takes a number of seconds");
					}
					break;
				case "show":
					Console.Write(Scenes.Show());
					break;
				case "quit":
					Player.Quit();
					break;
				default:
					Console.WriteLine(Usage);
					break;
			}
		}
		Player.Quit();
		return 0;
	}
}
