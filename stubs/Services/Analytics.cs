// Stand-in for the analytics service: prints each event it is given.
using UnityEngine;

public static class Analytics
{
	public static void LogEvent(string name, params object[] values)
	{
		Debug.Log("analytics: " + name + " " + string.Join(" ", values));
	}
}
