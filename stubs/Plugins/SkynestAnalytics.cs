// Stand-in for the publisher SDK's analytics (SkynestAnalytics), written for this project: each
// event is printed with its parameters to standard output.
using System;
using System.Collections.Generic;

public class SkynestAnalytics
{
	public static void Log(string eventName, Dictionary<string, string> parameters)
	{
		Console.WriteLine("SkynestAnalytics: " + eventName + " " + string.Join(", ", parameters));
	}
}
