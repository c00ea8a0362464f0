// Stand-in for the STF and ELNEREN analytics SDKs (not served by any registry, and services that are not
// rebuilt): it keeps the session state and prints each session change and event.
using System;

public static class STFAnalytics
{
	static bool started;
	static int sessions;

	public static string GetSessionID => sessions.ToString();

	public static bool SessionStarted() => started;

	public static void StartSession(string key)
	{
		started = true;
		Console.WriteLine("STFAnalytics: session " + ++sessions + " started (" + key + ")");
	}

	public static void EndSession()
	{
		started = false;
		Console.WriteLine("STFAnalytics: session " + sessions + " ended");
	}

	public static void LogEvent(string name) => Console.WriteLine("STFAnalytics: event " + name);
}

public static class ELNERENAnalytics
{
	public static void LogEvent(string name) => Console.WriteLine("ELNERENAnalytics: event " + name);
}
