// Stand-in for the Flurry analytics plugin (FlurryBinding), written for this project: each event is
// printed with its parameters to standard output.
using System;
using System.Collections.Generic;

public class FlurryBinding
{
	static bool s_reportOnClose;
	static bool s_reportOnPause;

	public static void setSessionReportsOnCloseEnabled(bool enabled)
	{
		s_reportOnClose = enabled;
	}

	public static void setSessionReportsOnPauseEnabled(bool enabled)
	{
		s_reportOnPause = enabled;
	}

	public static void startSession(string apiKey)
	{
		Console.WriteLine("Flurry: session started (reports on close " + s_reportOnClose + ", on pause " + s_reportOnPause + ")");
	}

	// A timed event is started with isTimed true.
	public static void logEvent(string eventName, bool isTimed)
	{
		Console.WriteLine("Flurry: " + eventName + (isTimed ? " (timed)" : ""));
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		logEventWithParameters(eventName, parameters, false);
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Console.WriteLine("Flurry: " + eventName + (isTimed ? " (timed) " : " ") + string.Join(", ", parameters));
	}
}
