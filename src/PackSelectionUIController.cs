/*
 * Drives the overlay UI on the pack screen: a cog that opens credits and a dropdown whose item
 * list depends on the platform string and sign-in state. The pack controller calls UpdateButtons
 * every frame before its own tap handling. The buttonPressed flag set here stops a press on these
 * buttons from also counting as a tap on a pack. Items slide toward targets that
 * ChangeDropDownState sets, and they scale with their distance from the dropdown button.
 * SetDistanceToTitle moves the whole UI vertically as the strip scrolls.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackSelectionUIController : MonoBehaviour {
	public PackSelectionController parent;

	public enum DropDownItemType {
		GameCenter,
		Facebook,
		Twitter,
		Share,
		Achievements,
		SignIn,
		GoogleLeaderboard
	}

	// class to store dropdown informations
	protected class DropDownItem {
		public GameObject gameObject;

		/// <summary>
		/// Resting point relative to this UI object; UpdateDropDownButtons adds transform.position
		/// when moving toward it.
		/// </summary>
		public Vector3 target;

		public Sprite[] states;

		/// <summary>
		/// When left unset it is GameCenter (the first member), so the leaderboard entries below
		/// open the leaderboard through that case.
		/// </summary>
		public DropDownItemType type;
	}

	public Sprite[] cogStates;
	public GameObject cog;

	public Sprite[] dropdownStates;
	public GameObject dropdown;

	public Sprite[] gameCenterStates;
	public GameObject gameCenter;

	public Sprite[] facebookStates;
	public GameObject facebook;

	public Sprite[] twitterStates;
	public GameObject twitter;

	public Sprite[] shareStates;
	public GameObject share;

	public Sprite[] achievementsStates;
	public GameObject achievements;

	public Sprite[] signInStates;
	public GameObject signIn;
	
	public Sprite[] googleLeaderboardStates;
	public GameObject googleLeaderboard;
	
	/// <summary>
	/// Toggled only by ChangeDropDownState; item input is read only while it is true.
	/// </summary>
	public bool dropdownEnabled = false;
	
	/// <summary>
	/// Reset at the start of UpdateButtons and set when the pointer presses or releases over any
	/// button here.
	/// </summary>
	public bool buttonPressed = false;

	// drop down animation target

	public float dropdownVelocity = 0.5f;

	// drop down items managament

	protected List<DropDownItem> dropDownItems = new List<DropDownItem>();

	// Audio
	
	protected AudioSource audio;
	protected AudioClip select;
	
	// Buttons

	void Start() {
		var platform = GameController.instance.getPlatform();

		// Cog sits 0.16 units in from the top-right corner and the dropdown from the top-left, in
		// front at z = -8.75.
		var pos = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.16f, -0.16f);
		
		cog.transform.position = new Vector3(pos.x, pos.y, -8.75f);

		pos = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.16f, -0.16f);

		dropdown.transform.position = new Vector3(pos.x, pos.y, -8.75f);

			// android gets leaderboard and achievements only when signed in, plus share and
			// sign-in. ios gets four social entries and amazon only share. Any other platform gets
			// an empty list.
			if(platform == "android") {
				if( Utils.IsPlayerSignedIn() ) {
					dropDownItems.Add(new DropDownItem { gameObject = googleLeaderboard, target = pos, states = googleLeaderboardStates });
					dropDownItems.Add(new DropDownItem { gameObject = achievements, target = pos, states = achievementsStates, type = DropDownItemType.Achievements });
				}
	
				dropDownItems.Add(new DropDownItem { gameObject = share, target = pos, states = shareStates, type = DropDownItemType.Share });
				dropDownItems.Add(new DropDownItem { gameObject = signIn, target = pos, states = signInStates, type = DropDownItemType.SignIn });
			}
			else if(platform == "ios") {
				dropDownItems.Add(new DropDownItem { gameObject = gameCenter, target = pos, states = gameCenterStates });
				dropDownItems.Add(new DropDownItem { gameObject = achievements, target = pos, states = achievementsStates, type = DropDownItemType.Achievements });
				dropDownItems.Add(new DropDownItem { gameObject = facebook, target = pos, states = facebookStates, type = DropDownItemType.Facebook });
				dropDownItems.Add(new DropDownItem { gameObject = twitter, target = pos, states = twitterStates, type = DropDownItemType.Twitter });
			}
			else if(platform == "amazon") {
				dropDownItems.Add(new DropDownItem { gameObject = share, target = pos, states = shareStates, type = DropDownItemType.Share });
			}

		// Items start hidden and stacked on the dropdown corner; opening the dropdown reveals
		// them.
		for(int i = 0; i < dropDownItems.Count; i++) {
			dropDownItems[i].gameObject.renderer.enabled = false;
			dropDownItems[i].gameObject.transform.position = pos;
		}

		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}

	public void UpdateButtons() {
		// Cleared first so the flag reflects only this frame's presses.
		buttonPressed = false;

		UpdateCogButton();
		UpdateDropDownButton();
		UpdateDropDownButtons();
	}

	public void SetDistanceToTitle(float distanceToTitle) {
		// Clamped only from above: values of 1 or more rest the UI at y = 0, and negatives lift it
		// above 0.96.
		if(distanceToTitle > 1.0f) {
			distanceToTitle = 1.0f;
		}
		
		transform.position = new Vector3(0, (1.0f - distanceToTitle) * 0.96f, -4);
	}

	protected void UpdateCogButton() {
		Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		var sr = cog.renderer as SpriteRenderer;

		sr.sprite = cogStates[0];

		if(cog.collider2D) {
			if(cog.collider2D.OverlapPoint(mousePosition)) {
				// A release over the cog both opens credits and shows the pressed sprite.
				if(Input.GetMouseButtonUp(0)) {
					parent.GoToCredits();
				}

				if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
					sr.sprite = cogStates[1];
			
					buttonPressed = true;
				}
			}
		}
	}

	protected void UpdateDropDownButton() {
		Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		var sr = dropdown.renderer as SpriteRenderer;

		sr.sprite = dropdownStates[0];

		if(dropdown.collider2D) {
			if(dropdown.collider2D.OverlapPoint(mousePosition)) {
				if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
					sr.sprite = dropdownStates[1];
					
					buttonPressed = true;
				}

				if(Input.GetMouseButtonUp(0)) {
					// A release over the button toggles the list and plays the select2 sound when
					// sfx are enabled.
					ChangeDropDownState();

					// play sfx

					if( GameController.instance.IsSfxEnabled() ) {
						audio.Play();
					}
				}
			}
		}
	}

	protected void ChangeDropDownState() {
		dropdownEnabled = !dropdownEnabled;

		for(int i = 0; i < dropDownItems.Count; i++) {
			if(!dropdownEnabled) {
				// Closed: every item heads back to the dropdown button.
				dropDownItems[i].target = dropdown.transform.position + new Vector3(0, 0, -6.25f);
			}
			else {
				dropDownItems[i].gameObject.renderer.enabled = true;

				// Open: item i is placed (i + 1) * 0.32 units below the button, e.g. item 0 at
				// -0.32 and item 1 at -0.64. Renderers are turned on first so they are seen
				// sliding.
				dropDownItems[i].target = dropdown.transform.position + new Vector3(0, -(i+1) * 0.32f, -6.25f);
			}
		}
	}

	protected void UpdateDropDownButtons() {
		Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		for(int i = 0; i < dropDownItems.Count; i++) {
			if(dropdownEnabled) {
				var sr = dropDownItems[i].gameObject.renderer as SpriteRenderer;
				
				sr.sprite = dropDownItems[i].states[0];
				
				if(dropDownItems[i].gameObject.collider2D) {
					if(dropDownItems[i].gameObject.collider2D.OverlapPoint(mousePosition)) {
						if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
							sr.sprite = dropDownItems[i].states[1];
							
							buttonPressed = true;
						}
						
						if(Input.GetMouseButtonUp(0)) {
							switch(dropDownItems[i].type) {
								case DropDownItemType.GameCenter:
									Utils.ShowLeaderboard();
									break;
								case DropDownItemType.Achievements:
									Utils.ShowAchievements();
									break;
								case DropDownItemType.Facebook:
									Utils.SocialShare("facebook", "Fly like a bird with 8bit Doves! Go get it! www.game-site.example #Ralnozo #Retro #8bitDoves");
									break;
								case DropDownItemType.Twitter:
									Utils.SocialShare("twitter", "Fly like a bird with 8bit Doves! Go get it! www.game-site.example #Ralnozo #Retro #8bitDoves");
									break;
								case DropDownItemType.Share:
									Utils.SocialShare("All", "Fly like a bird with 8bit Doves! Go get it! www.game-site.example #Ralnozo #Retro #8bitDoves");
									break;
								case DropDownItemType.SignIn: 
									if(Utils.IsPlayerSignedIn()) {
										Utils.GooglePlayServicesSignOut();
									}
									else {
										Utils.GooglePlayServicesUserSignIn();
									}
									break;
							}
						}
					}
				}
			}
			
			// Each frame covers half the remaining distance to target plus this object's position,
			// so items follow the UI as it slides. The z set here is then replaced by a fixed
			// -4.25.
			dropDownItems[i].gameObject.transform.position += (dropDownItems[i].target - dropDownItems[i].gameObject.transform.position + transform.position) * dropdownVelocity;
			dropDownItems[i].gameObject.transform.position = new Vector3(dropDownItems[i].gameObject.transform.position.x, dropDownItems[i].gameObject.transform.position.y, -4.25f);

			var diff = Mathf.Abs(dropDownItems[i].gameObject.transform.position.y - dropdown.transform.position.y);

			// Closed items hide once within 0.05 of the button's height.
			if(diff < 0.05f && !dropdownEnabled) {
				dropDownItems[i].gameObject.renderer.enabled = false;
			}

			if(diff > 0.25f) {
				diff = 0.25f;
			}

			// Scale grows with vertical distance from the button, capped at full size: diff 0.1
			// gives 0.4, and 0.25 or more gives 1.
			dropDownItems[i].gameObject.transform.localScale = new Vector3(diff * 4, diff * 4, diff * 4);
		}
	}

	// update buttons states when game center authentification process if over
	
	public void GoogleServicesStateUpdated() {
		for(int i = 0; i < dropDownItems.Count; i++) {
			dropDownItems[i].gameObject.renderer.enabled = false;
		}

		// Rebuilds the list with the android entries, whichever platform is in use, after the
		// sign-in state changes.
		dropDownItems.Clear();

		var pos = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.16f, -0.16f);

		dropdown.transform.position = new Vector3(pos.x, pos.y, -8.75f);

		if( Utils.IsPlayerSignedIn() ) {
			dropDownItems.Add(new DropDownItem { gameObject = googleLeaderboard, target = pos, states = googleLeaderboardStates });
			
			dropDownItems.Add(new DropDownItem { gameObject = achievements, target = pos, states = achievementsStates, type = DropDownItemType.Achievements });
		}

		dropDownItems.Add(new DropDownItem { gameObject = share, target = pos, states = shareStates, type = DropDownItemType.Share });
		dropDownItems.Add(new DropDownItem { gameObject = signIn, target = pos, states = signInStates, type = DropDownItemType.SignIn });

		for(int i = 0; i < dropDownItems.Count; i++) {
			dropDownItems[i].gameObject.renderer.enabled = true;
			dropDownItems[i].gameObject.transform.position = pos;
		}

		// Two toggles leave dropdownEnabled as it was but recompute every target for the new list.
		// When the list is left closed, the items are sent back to the button.
		ChangeDropDownState();
		ChangeDropDownState();

		GameController.instance.CheckAchievements();
	}
}
