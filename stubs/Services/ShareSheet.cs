// Stand-in for the phone's share sheet: prints what it is given.
using UnityEngine;

public static class ShareSheet
{
	public static void Share(string service, string text, string image)
	{
		Debug.Log("share (" + service + "): " + text + (image != null ? " [" + image + "]" : ""));
	}
}
