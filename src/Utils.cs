using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers for every screen: the view's corners, sprite renderers, the exit confirmation, and the calls
/// to the play-games service, the share sheet and analytics.
/// </summary>
public static class Utils
{
	public enum Corner
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	/// <summary>
	/// The corner of the main camera's view, relative to the camera.
	/// </summary>
	public static Vector2 GetCorner(Corner corner)
	{
		float height = Camera.main.orthographicSize;
		float width = height * Screen.width / Screen.height;
		bool right = corner == Corner.TopRight || corner == Corner.BottomRight;
		bool top = corner == Corner.TopLeft || corner == Corner.TopRight;
		return new Vector2(right ? width : -width, top ? height : -height);
	}

	public static SpriteRenderer GetSpriteRenderer(GameObject obj)
	{
		return obj.renderer as SpriteRenderer;
	}

	public static void ShowExitConfirm()
	{
		Object.FindObjectOfType<PopupController>().Show();
	}

	// Play games

	public static void GooglePlayServicesSignIn()
	{
		PlayGames.Authenticate(true, SignInStateUpdated);
	}

	public static void GooglePlayServicesUserSignIn()
	{
		PlayGames.Authenticate(false, SignInStateUpdated);
	}

	public static void GooglePlayServicesSignOut()
	{
		PlayGames.SignOut();
		SignInStateUpdated(false);
	}

	/// <summary>
	/// The live pack selection rebuilds its dropdown on the next frame, outside the loop over its items.
	/// </summary>
	private static void SignInStateUpdated(bool signedIn)
	{
		PackSelectionUIController ui = Object.FindObjectOfType<PackSelectionUIController>();
		if (ui)
		{
			ui.StartCoroutine(UpdateNextFrame(ui));
		}
	}

	private static IEnumerator UpdateNextFrame(PackSelectionUIController ui)
	{
		yield return null;
		ui.GoogleServicesStateUpdated();
	}

	public static bool IsPlayerSignedIn()
	{
		return PlayGames.signedIn;
	}

	public static void ReportAchievement(string id)
	{
		PlayGames.ReportAchievement(id);
	}

	public static void SubmitScore(int score)
	{
		PlayGames.SubmitScore(score);
	}

	public static void ShowLeaderboard()
	{
		PlayGames.Show("leaderboard");
	}

	public static void ShowAchievements()
	{
		PlayGames.Show("achievements");
	}

	// Sharing

	public static void SocialShare(string service, string text)
	{
		ShareSheet.Share(service, text, null);
	}

	public static void SocialShareWithScreenshot(string service, string text)
	{
		Application.CaptureScreenshot("share.png");
		ShareSheet.Share(service, text, "share.png");
	}

	// Analytics

	public static void LogLevelStarted(string levelName)
	{
		Analytics.LogEvent("level_started", levelName);
	}

	public static void LogLevelFinished(string levelName, int attempts, int doves)
	{
		Analytics.LogEvent("level_finished", levelName, attempts, doves);
	}

	public static void LogCrossPromotionSeen()
	{
		Analytics.LogEvent("cross_promotion_seen");
	}

	public static void LogCrossPromotionClicked(string url)
	{
		Analytics.LogEvent("cross_promotion_clicked", url);
	}
}
