// Stand-in for the play-games service (sign-in, achievements, leaderboard): it keeps the sign-in state,
// signed out until the player signs in, and prints what it is asked.
using System;
using UnityEngine;

public static class PlayGames
{
	public static bool signedIn;

	/// <summary>A silent sign-in only finds an earlier one; otherwise the player signs in.</summary>
	public static void Authenticate(bool silent, Action<bool> done)
	{
		if (!silent)
			signedIn = true;
		Debug.Log("play-games: sign-in " + (signedIn ? "succeeded" : "failed"));
		done(signedIn);
	}

	public static void SignOut()
	{
		signedIn = false;
		Debug.Log("play-games: signed out");
	}

	public static void ReportAchievement(string id)
	{
		Debug.Log("play-games: achievement " + id);
	}

	public static void SubmitScore(long score)
	{
		Debug.Log("play-games: score " + score);
	}

	public static void Show(string screen)
	{
		Debug.Log("play-games: shows " + screen);
	}
}
