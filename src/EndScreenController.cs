/*
 * Runs the screen shown after a pack's last level. On start it fades the view in from cover, shows
 * the current pack's collected and total dove counts, and submits the three packs' saved dove
 * counts as one score. It also reports a pack achievement for packs 0 and 1 and arranges the
 * buttons for the platform string held by GameController. Each frame it redraws every active
 * button from its sprite array and runs a button's action when the mouse is released over it. The
 * play button and Escape both start a fade-in; once the transition reports None, the run is reset,
 * the pack is marked finished and pack selection loads.
 */
using UnityEngine;

public class EndScreenController : MonoBehaviour 
{
	public TransitionController transition;
	
	/// <summary>
	/// Set by the play button or Escape; while true, Update waits for the transition state to
	/// return to None and then leaves the scene.
	/// </summary>
	bool starting = false;
	public TextMesh text;
	
	/// <summary>
	/// Each state array pairs with the GameObject declared next to it, and is indexed 0 for the up
	/// sprite and 1 for the down sprite, so it needs at least two entries.
	/// </summary>
	public Sprite[] gameCenterStates;
	public GameObject gameCenter;
	
	public Sprite[] facebookStates;
	public GameObject facebook;
	
	public Sprite[] twitterStates;
	public GameObject twitter;

	public Sprite[] shareStates;
	public GameObject share;
	
	/// <summary>
	/// Pairs with the play object declared below.
	/// </summary>
	public Sprite[] playStates;
	
	public Sprite[] achievementsStates;
	public GameObject achievements;
	
	public Sprite[] googleLeaderboardStates;
	public GameObject googleLeaderboard;
	
	public GameObject play;
	/// <summary>
	/// Cleared at the start of every UpdateSocialButtons call and set again when the pointer lies
	/// over any active button with a collider.
	/// </summary>
	protected bool buttonPressed = false;
	
	/// <summary>
	/// Cleared on the first frame the transition state is None.
	/// </summary>
	private bool shouldDisplayText = true;
	
	private void Start()
	{	
		// A fade-out reveals the screen. Leaving later waits for a fade-in to end (None).
		transition.Fade (TransitionController.State.FadeOut);
		// GameController.NextLevel sets this flag after a pack's last level; clearing it here
		// consumes the request.
		GameController.instance.shouldStartEndScreen = false;
		
		// Shows collected/total for the current pack, for example 40/88 in pack 0, where the
		// collected figure is the larger of the per-level sum and the legacy per-pack value.
		text.text = GameController.instance.GetDoveCollectedInPack (GameController.instance.GetCurrentPack ()).ToString () + "/" + GameController.instance.GetTotalDoveCountInPack (GameController.instance.GetCurrentPack ()).ToString ();
		
		// The score covers all three packs, not just the current one; the levels of this run were
		// already saved by NextLevel.
		Utils.SubmitScore (GameController.instance.GetDoveCollectedInPack(0) 
						 + GameController.instance.GetDoveCollectedInPack(1) 
					     + GameController.instance.GetDoveCollectedInPack(2));
		
		// Only packs 0 and 1 report an achievement here, each under a platform-specific id; any
		// other platform string reports nothing.
		if (GameController.instance.GetCurrentPack () == 0)
		{
			if (GameController.instance.getPlatform() == "ios")
			{
				Utils.ReportAchievement("firstPack");
			}
			else if (GameController.instance.getPlatform() == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_FIRST_PACK");
			}
		}
		else if (GameController.instance.GetCurrentPack () == 1)
		{
			if (GameController.instance.getPlatform() == "ios")
			{
				Utils.ReportAchievement("secondPack");
			}
			else if (GameController.instance.getPlatform() == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_SECOND_PACK");
			}
		}
	
		// Layout may deactivate buttons, and UpdateSocialButtons skips inactive ones.
		LayoutSocialButtons();
	}
	
	private void Update()
	{
		// Gotta handle the social buttons before the transition and the clicking shortcut
		UpdateSocialButtons();
		
		if (transition.getState () == TransitionController.State.None && shouldDisplayText)
		{
			shouldDisplayText = false;
		}
		// UpdateSocialButtons has already checked the same key this frame with the same effect.
		if ((Input.GetKeyDown(KeyCode.Escape)))
		{
			transition.Fade (TransitionController.State.FadeIn);
			starting = true;
		}
		// The scene changes only once the fade-in ends (None), so the screen is covered. Reset
		// clears the run counters before the pack is marked finished and the next one is queued.
		if (starting && transition.getState () == TransitionController.State.None)
		{
			GameController.instance.Reset();
			
			GameController.instance.UnlockNextPack();
			// UnlockNextPack returns early if the pack was already finished, so replaying a
			// finished pack leaves packToUnlock unchanged.
			Application.LoadLevel("PackSelection");
		}
	}
	
	/// <summary>
	/// Sets each active button's sprite from the pointer and mouse state, and runs the action of
	/// the button released under the pointer.
	/// </summary>
	private void UpdateSocialButtons()
	{
		// The two arrays are paired by index, and the action on release depends on that index: 0
		// and 6 open the leaderboard, 1 and 2 share with a screenshot, 3 shares text only, 4
		// leaves the screen and 5 opens achievements.
		GameObject[] buttons = {gameCenter, twitter, facebook, share, play, achievements, googleLeaderboard};
		Sprite[][] statesOfButtons = {gameCenterStates, twitterStates, facebookStates, shareStates, playStates, achievementsStates, googleLeaderboardStates};

		// Converted once per frame so that the collider hit tests compare world positions.
		Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		buttonPressed = false;
			
		for (int i=0; i<buttons.Length; i++)
		{
			if (buttons[i].activeSelf == true)
			{
				// Setting the button as UP
				Utils.GetSpriteRenderer(buttons[i]).sprite = statesOfButtons[i][0];

				// A button without a 2D collider still gets its up sprite but can never be
				// pressed.
				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(mousePosition))
				{
					// The down sprite shows while the button is held and also on the release
					// frame.
					if (Input.GetMouseButton (0) || Input.GetMouseButtonUp(0))
					{
						// Setting it as DOWN
						Utils.GetSpriteRenderer(buttons[i]).sprite = statesOfButtons[i][1];
					}
					
					// Actions fire only on the frame the mouse is released while the pointer is
					// over this button.
					if (Input.GetMouseButtonUp (0))
					{
						if (i == 0 || i == 6)
						{
							Utils.ShowLeaderboard ();
						}
						else if (i == 1)
						{
							// The share text uses totalDoveCollected, which still holds this run's
							// total because Reset only runs when the screen is left.
							Utils.SocialShareWithScreenshot("twitter", "Got " + GameController.instance.totalDoveCollected.ToString () + " doves! Can you beat me?! www.8bitdoves.example #Ralnozo #Retro #8bitDoves");
						}
						else if (i == 2)
						{
							Utils.SocialShareWithScreenshot("facebook", "Got " + GameController.instance.totalDoveCollected.ToString () + " doves! Can you beat me?! www.8bitdoves.example #Ralnozo #Retro #8bitDoves");
						}
						else if (i == 3)
						{
							Utils.SocialShare("All", "Got " + GameController.instance.totalDoveCollected.ToString () + " doves! Can you beat me?! www.8bitdoves.example #Ralnozo #Retro #8bitDoves");
						}
						else if (i == 4)
						{
							// This is the same exit path as Escape: the scene changes in Update
							// once the fade-in completes.
							transition.Fade (TransitionController.State.FadeIn);
							starting = true;
						}
						else if (i == 5)
						{
							Utils.ShowAchievements();
						}
					}
					buttonPressed = true;
				}
			}
		}
		
		
		// The only way of using buttons if there is no screen to touch
		if ((Input.GetKeyDown(KeyCode.Escape)))
		{
			transition.Fade (TransitionController.State.FadeIn);
			starting = true;
		}
	}
	
	/// <summary>
	/// Keeps only the buttons that apply to the platform string and places the visible ones in a
	/// row at y -0.55, with play below at y -0.92. Three buttons sit at x -0.34, 0 and 0.34, and a
	/// lone button sits at x 0.
	/// </summary>
	private void LayoutSocialButtons()
	{
		string platform = GameController.instance.getPlatform ();
		if (platform == "ios")
		{
			share.SetActive(false);
			achievements.SetActive(false);
			gameCenter.transform.position = new Vector3(-0.34f, -0.55f, 0.0f);
			facebook.transform.position = new Vector3(0.0f, -0.55f, 0.0f);
			twitter.transform.position = new Vector3(0.34f, -0.55f, 0.0f);
			play.transform.position = new Vector3(0.0f, -0.92f, 0.0f);
		}
		else if (platform == "android")
		{
			twitter.SetActive(false);
			facebook.SetActive(false);
			gameCenter.SetActive(false);
			// On Android the leaderboard and achievements buttons stay only for a signed-in
			// player; otherwise share is centred alone.
			if (Utils.IsPlayerSignedIn())
			{
				googleLeaderboard.transform.position = new Vector3(-0.34f, -0.55f, 0.0f);
				achievements.transform.position = new Vector3(0.0f, -0.55f, 0.0f);
				share.transform.position = new Vector3(0.34f, -0.55f, 0.0f);
			}
			else
			{
				googleLeaderboard.SetActive(false);
				achievements.SetActive(false);
				share.transform.position = new Vector3(0.0f, -0.55f, 0.0f);
			}
			play.transform.position = new Vector3(0.0f, -0.92f, 0.0f);
		}
		else if (platform == "amazon")
		{
			twitter.SetActive(false);
			facebook.SetActive(false);
			gameCenter.SetActive(false);
			achievements.SetActive(false);
			share.transform.position = new Vector3(0.0f, -0.55f, 0.0f);
			play.transform.position = new Vector3(0.0f, -0.92f, 0.0f);
		}
		else
		{
			// Any other platform keeps only play and the Google leaderboard button active, and
			// leaves their positions as they are.
			gameCenter.SetActive(false);
			share.SetActive(false);
			twitter.SetActive(false);
			facebook.SetActive(false);
			achievements.SetActive(false);
		}
	}
}
