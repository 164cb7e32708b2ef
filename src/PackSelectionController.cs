/*
 * Runs the title/pack-selection screen: a horizontally scrolling strip of objects (title, one cart
 * per pack, an ads slot) that the player drags or taps. Start builds the lid tweens, dove counts
 * and locked sprites, and can set up an unlock reveal. Update then runs a fixed per-frame sequence
 * that shares the touch fields, currentTarget and scrollTarget. Tapping an unlocked cart opens its
 * lid and card menu. Starting a pack or opening credits sets a flag, fades out, and loads the next
 * scene once the transition reports None.
 */
using UnityEngine;

public class PackSelectionController : MonoBehaviour {
	public TransitionController transition;

	public GameObject camera;

	public AdsBoxController ads;
	
	/// <summary>
	/// Strip layout the code relies on: pack[0] is the title, pack[1] to pack[Length - 2] are the
	/// carts for pack index i - 1, and the last entry is the ads slot.
	/// </summary>
	public GameObject[] pack;
	public Sprite lockedCartSprite;
	/// <summary>
	/// Indexed by pack index (not strip index), so cart pack[i + 1] uses cartSprite[i].
	/// </summary>
	public Sprite[] cartSprite;
	
	public Sprite insideCardSprite;
	
	public GameObject start;
	
	public PopupController popup;
	
	/// <summary>
	/// Lid halves of each cart, indexed by pack index like cardMenu, packLidState and
	/// packLidAnimStart. Their renderers are hidden except while a lid is opening, open or closing.
	/// </summary>
	public GameObject[] packFront;
	public GameObject[] packBack;
	
	public CardMenuController[] cardMenu;
	
	public TextMesh[] doveCount;
	
	public Sprite[] moreRalnozoButtonStates;
	public GameObject moreRalnozoButton;

	// UI
	
	public PackSelectionUIController ui;
	
	// private stuff

	protected Vector3 scrollTarget = Vector3.zero;
	
	/// <summary>
	/// oldTouchPosition is the world-space pointer from the last pressed frame; firstTouchPosition
	/// is where the press began. Their x difference tells a tap (under focusThreshold) from a
	/// swipe.
	/// </summary>
	protected Vector3 oldTouchPosition;
	protected Vector3 firstTouchPosition;
	
	protected Vector3 speed;
	
	/// <summary>
	/// In world units; a release that moved less than this counts as a tap, more as a swipe to the
	/// neighbouring pack.
	/// </summary>
	protected float focusThreshold = 0.06f;
	/// <summary>
	/// Divisor scale for overscroll damping: past an end, speed is divided by (1 + overshoot) * 2.
	/// </summary>
	protected float bounceFactor = 2.0f;
	/// <summary>
	/// Fraction of the remaining distance to scrollTarget covered per frame when not dragging, e.g.
	/// 5 units away moves 1, then 0.8, and so on.
	/// </summary>
	protected float targetVelocity = 0.2f;
	protected float scrollFriction = 0.95f;
	/// <summary>
	/// Strip index of the focused object; getClosestPack, swipes, taps and the Escape key all
	/// rewrite it.
	/// </summary>
	protected int currentTarget;
	
	/// <summary>
	/// True while a cart's lid is open or opening; false with visible lid renderers means it is
	/// closing.
	/// </summary>
	protected bool[] packLidState = new bool[3];
	protected float[] packLidAnimStart = new float[3];
	
	/// <summary>
	/// Keyframe lists filled in Start: the Out pair opens a lid, the In pair closes it, sampled by
	/// elapsed time since packLidAnimStart.
	/// </summary>
	protected Tween cartFrontOut = new Tween();
	protected Tween cartBackOut = new Tween();
	protected Tween cartFrontIn = new Tween();
	protected Tween cartBackIn = new Tween();
	
	protected float unlockingStartTime;
	private bool starting = false, credits = false;
	
	// audio stuff
	
	protected AudioSource audio;
	protected AudioClip chirp;
	protected AudioClip locked;
	protected AudioClip select;
	protected AudioClip select2;
	
	void Start() {
		// fade in	
		transition.Fade(TransitionController.State.FadeOut);
		
		// init pack positions
		currentTarget = 0;
		// Position for this object that moves pack[currentTarget] to x = 0, since the packs shift
		// with this object (the bounce and closest-pack checks read their world x).
		scrollTarget = transform.position - pack[currentTarget].transform.position;
	
		BoxCollider2D box = pack[0].collider2D as BoxCollider2D;
		// Sizes the title's collider to the whole view. With orthographicSize 1.6 on a 1920x1080
		// screen it is 1.6 * 1.778 * 2 ≈ 5.69 by 3.2 units.
		box.size = new Vector2(((Camera.main.orthographicSize * Screen.width / Screen.height) * 2), (Camera.main.orthographicSize * 2));

		// set up audio
		audio = gameObject.AddComponent<AudioSource>();
		chirp = Resources.Load("sfx/bird") as AudioClip;
		locked = Resources.Load("sfx/locked") as AudioClip;
		select = Resources.Load("sfx/select") as AudioClip;
		select2 = Resources.Load("sfx/select2") as AudioClip;

		GameController.instance.SetCurrentLevel(0);

		GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.TitleScreen);

		// In a Windows build, the external level path is set to test.xml beside the data folder
		// and the Level scene is loaded at once.
		if(Application.platform == RuntimePlatform.WindowsPlayer) {
			GameController.instance.externalLevel = "file://" + Application.dataPath + "/test.xml";

			Application.LoadLevel("Level");
		}
		
		// update pack display
		for(int i = 0; i < doveCount.Length; i++) {
			if(GameController.instance.IsLevelUnlocked(0, i)) {
				// Shows "collected/total" doves for each pack whose IsLevelUnlocked(0, i) check
				// passes, otherwise "-/-".
				doveCount[i].text = GameController.instance.GetDoveCollectedInPack(i) + "/" + GameController.instance.GetTotalDoveCountInPack(i);
			}
			else {
				doveCount[i].text = "-/-";
			}
		}

		// locked cart check
		for(int i = 2; i < pack.Length - 1; i++) {
			// For carts from strip index 2 onward, shows the locked sprite when the previous pack
			// is unfinished, or when this is the pack about to be unlocked so the reveal can
			// flicker it. With five strip entries this checks carts 2 and 3.
			if(!GameController.instance.IsPackFinished(i-2) || GameController.instance.GetPackToUnlock() == (i-1)) {
				var sr = pack[i].renderer as SpriteRenderer;
				
				sr.sprite = lockedCartSprite;
			}
		}

		// cart lid animation set up
		for(int i = 0; i < packBack.Length; i++) {
			packBack[i].renderer.enabled = false;
			packFront[i].renderer.enabled = false;
			cardMenu[i].parentController = this;
		}
		
		packLidState[0] = false;
		packLidState[1] = false;
		packLidState[2] = false;

		// Open keyframes: the lid rises slightly (0.06) over about 0.2 s, holds for about 0.33 s,
		// then ends well above the cart. The back lid mirrors this at z = 1.
		cartFrontOut.states.Add(new Tween.TweenState { duration = 0.2f / 3, def = new Tween.ObjectDef { position = new Vector3(0, 0, -1) } });
		cartFrontOut.states.Add(new Tween.TweenState { duration = 0.2f / 3 * 2, def = new Tween.ObjectDef { position = new Vector3(0, 0.06f, -1) } });
		cartFrontOut.states.Add(new Tween.TweenState { duration = 1f / 3, def = new Tween.ObjectDef { position = new Vector3(0, 0.06f, -1) } });
		cartFrontOut.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0, 2.6599998f, -1) } });
		
		cartBackOut.states.Add(new Tween.TweenState { duration = 0.2f / 3, def = new Tween.ObjectDef { position = new Vector3(0, 0, 1) } });
		cartBackOut.states.Add(new Tween.TweenState { duration = 0.2f / 3 * 2, def = new Tween.ObjectDef { position = new Vector3(0, -0.06f, 1) } });
		cartBackOut.states.Add(new Tween.TweenState { duration = 1f / 3, def = new Tween.ObjectDef { position = new Vector3(0, -0.06f, 1) } });
		cartBackOut.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0, 2.54f, 1) } });
		
		cartFrontIn.states.Add(new Tween.TweenState { duration = 0.25f, def = new Tween.ObjectDef { position = new Vector3(0, 2.54f, -1) } });
		cartFrontIn.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0, 0, -1) } });

		cartBackIn.states.Add(new Tween.TweenState { duration = 0.25f, def = new Tween.ObjectDef { position = new Vector3(0, 2.54f, 1) } });
		cartBackIn.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0, 0, 1) } });
		
		// unlock animation
		if(GameController.instance.GetPackToUnlock() >= 0) {
			// Unlock reveal: focus the newly unlocked cart, but jump this object so the previous
			// strip entry sits at x = 0. scrollTarget is then recomputed from the shifted packs,
			// so the strip visibly scrolls one step to the new cart.
			currentTarget = GameController.instance.GetPackToUnlock() + 1;
			transform.position = transform.position - pack[currentTarget - 1].transform.position;
			scrollTarget = transform.position - pack[currentTarget].transform.position;
		}
		unlockingStartTime = Time.timeSinceLevelLoad;
		
		// refresh game controller state
		GameController.instance.Reset();

		GameController.instance.CheckAchievements();
	}
	
	void Update() {
		// sanity checks: popup present ?
		if(popup.renderer.enabled) {
			return;
		}
		
		// transiting to game stuff
		if(starting || credits) {
			// Once a pack start or credits is requested, input stops and the scene loads only
			// after the fade reaches None.
			if(transition.getState() == TransitionController.State.None) {
				if(starting) {
					Application.LoadLevel("Level");
				}

				if(credits) {
					Application.LoadLevel("Credits");
				}
			}

			return;
		}

		// Order matters: ui.UpdateButtons resets and sets buttonPressed, and UpdatePanning updates
		// the touch positions, before UpdateSelection reads both to decide whether a release is a
		// tap on a pack.
		UpdateUnlocking();
		UpdateStart();
		ui.UpdateButtons();
		UpdatePanning();
		UpdateSelection();
		UpdateChirp();
		UpdatePackLid();
	}
	
	// Pack lid animation
	
	void UpdatePackLid() {
		for(int i = 0; i < packBack.Length; i++) {
			if(packLidState[i]) {
				// Opening: only the y of each lid follows the tween; x and z keep the cart's
				// position.
				var t = Time.timeSinceLevelLoad - packLidAnimStart[i];
				var bstate = cartBackOut.GetState(t);
				var fstate = cartFrontOut.GetState(t);

				packBack[i].transform.position = new Vector3(packBack[i].transform.position.x, bstate.position.y, packBack[i].transform.position.z);
				packFront[i].transform.position = new Vector3(packFront[i].transform.position.x, fstate.position.y, packFront[i].transform.position.z);
			}
			else {
				// Closed flag with visible lids means the close tween is playing.
				if(packFront[i].renderer.enabled) {
					var t = Time.timeSinceLevelLoad - packLidAnimStart[i];
					var bstate = cartBackIn.GetState(t);
					var fstate = cartFrontIn.GetState(t);

					packBack[i].transform.position = new Vector3(packBack[i].transform.position.x, bstate.position.y, packBack[i].transform.position.z);
					packFront[i].transform.position = new Vector3(packFront[i].transform.position.x, fstate.position.y, packFront[i].transform.position.z);

					// When the close tween ends, the cart gets its normal sprite back, the lids
					// hide and the card menu is hidden, undoing DisplaySubMenu.
					if(cartBackIn.Length() <= Time.timeSinceLevelLoad - packLidAnimStart[i]) {
						var thisPack = pack[i + 1];
						var sr = Utils.GetSpriteRenderer(thisPack);
						
						sr.sprite = cartSprite[i];
						
						packBack[i].renderer.enabled = false;
						packFront[i].renderer.enabled = false;
						
						cardMenu[i].Hide();
					}
				}
			}
		}
	}
	
	// Unlocking animation
	
	void UpdateUnlocking() {
		// Between 1.0 s and 1.5 s after load, the cart being unlocked flickers. At 1.5 s it
		// settles on the unlocked sprite, and SetPackToUnlock(-1) stops this branch.
		if(GameController.instance.GetPackToUnlock() >= 0 && Time.timeSinceLevelLoad - unlockingStartTime > 1.0f) {
			var thisPack = pack[GameController.instance.GetPackToUnlock() + 1];
			var sr = thisPack.renderer as SpriteRenderer;

			// Picks an integer from 0 to 12 and shows the unlocked sprite when it is even, so the
			// sprite changes at random each frame.
			sr.sprite = ((int)(Random.value * 12)&1) == 0 ? cartSprite[GameController.instance.GetPackToUnlock()] : lockedCartSprite;
			
			if(Time.timeSinceLevelLoad - unlockingStartTime > 1.5f) {
				sr.sprite = cartSprite[GameController.instance.GetPackToUnlock()];
				
				GameController.instance.SetPackToUnlock(-1);
			}
		}
	}
	
	void UpdateStart() {
		// Blinks the start prompt: (int)(t * 3) is even for the first third of each 2/3 s, e.g. t
		// = 0.5 gives 1, so it is hidden.
		start.renderer.enabled = (((int)(Time.timeSinceLevelLoad*3))&1) == 0;
	}
	
	void UpdatePanning() {
		if(Input.GetMouseButtonDown(0)) {
			// Start of a press: both positions reset so the tap/swipe distance is measured from
			// here.
			oldTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			firstTouchPosition = oldTouchPosition;
		}
		
		if(Input.GetMouseButtonUp(0)) {
			int lastCurrentTarget = currentTarget;
			
			// On release, snap to whichever pack is nearest x = 0. This also rewrites
			// currentTarget, which the check below compares with its old value.
			scrollTarget = getClosestPack();
			
			// focusing on a pack
			
			if(lastCurrentTarget == currentTarget) {
				// If the release didn't reach another pack, a swipe past the threshold still steps
				// one pack: a finger moving right goes to the previous one, left to the next,
				// within the array bounds.
				if(firstTouchPosition.x - oldTouchPosition.x < -focusThreshold && currentTarget > 0) {
					currentTarget--;
					
					scrollTarget = transform.position - pack[currentTarget].transform.position;
				}
				else if(firstTouchPosition.x - oldTouchPosition.x > focusThreshold && currentTarget < pack.Length - 1) {
					currentTarget++;
					
					scrollTarget = transform.position - pack[currentTarget].transform.position;
				}
			}
		}

		if (Input.GetMouseButton(0)) {
			// While held, the strip follows the pointer's x change since the last frame one to
			// one.
			speed = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x - oldTouchPosition.x, 0, 0);
			oldTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		else {
			// Released: ease toward scrollTarget. This is recomputed every frame, so the friction
			// multiply below doesn't carry over.
			speed = (scrollTarget - transform.position) * targetVelocity;
		}
		
		// bouncing effect
		
		if(transform.position.x > 0 && speed.x > 0) {
			// Overscroll damping. At x = 1 moving right, speed 0.4 becomes 0.4 / (2 * 2) = 0.1.
			// Even a tiny overshoot halves the speed.
			speed /= (1 + Mathf.Abs(transform.position.x)) * bounceFactor;
		}
		if(pack[pack.Length - 1].transform.position.x < 0 && speed.x < 0) {
			speed /= (1 + Mathf.Abs(pack[pack.Length - 1].transform.position.x)) * bounceFactor;
		}
		
		// apply
		speed.y = 0;
		transform.position += speed;
		speed *= scrollFriction;
		
		// toggle ads view
		
		if(currentTarget == pack.Length - 1) {
			// The ads slot is turned visible once it is focused; nothing here turns it off again.
			if(!ads.visible) {
				ads.visible = true;
			}
		}
		
		// close pack if it's open and that it's not the current target
		
		for(int i = 0; i < packBack.Length; i++) {
			// A lid whose open tween has finished is closed as soon as its cart is no longer
			// focused.
			if(packLidState[i] && cartBackOut.Length() <= Time.timeSinceLevelLoad - packLidAnimStart[i]) {
				if(currentTarget != i + 1) {
					HideSubMenu(i);
				}
			}
		}

		// UI movement stuff

		var distanceToTitle = (Mathf.Abs(pack[0].transform.position.x) - 2.5f) / Mathf.Abs(pack[0].transform.position.x - pack[1].transform.position.x) * 4;
		// Values at 1 or more put the UI at rest. With packs 5 apart and the title at x = -5 this
		// gives (5 - 2.5) / 5 * 4 = 2. With the title centred it gives -2, raising the UI to 2.88.
		ui.SetDistanceToTitle(distanceToTitle);
	}
	
	void UpdateSelection() {
		// selection "fade out"
		foreach(var obj in pack) {
			// Clears the pressed-down offset on every cart each frame; the loop below pushes a
			// held cart back down.
			var i = System.Array.IndexOf(pack, obj);
			
			if(i > 0 && i < pack.Length - 1) {
				obj.transform.position = new Vector3(obj.transform.position.x, 0, obj.transform.position.z);
			}
		}

		var moreRalnozoButtonSr = moreRalnozoButton.renderer as SpriteRenderer;
		moreRalnozoButtonSr.sprite = moreRalnozoButtonStates[0];

		// Click interaction
		
		if(Mathf.Abs(firstTouchPosition.x - oldTouchPosition.x) < focusThreshold && !ui.buttonPressed) {
			// Gate above: only a release that barely moved and didn't land on a UI button counts
			// as a tap. Both values come from this frame's earlier updates.
			Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
			if(moreRalnozoButton.collider2D) {
				if(moreRalnozoButton.collider2D.OverlapPoint(mousePosition)) {
					if(Input.GetMouseButton(0)) {
						moreRalnozoButtonSr.sprite = moreRalnozoButtonStates[1];
					}

					if(Input.GetMouseButtonUp(0)) {
						ads.ads.OpenMoreRalnozo();

						return;
					}
				}
			}

			for(int i = 0; i < pack.Length; i++) {
				GameObject obj = pack[i];
				bool canTouch = true;
				
				if(i > 0 && i < pack.Length - 1) {
					obj.transform.position = new Vector3(obj.transform.position.x, 0, obj.transform.position.z);
				}
				
				if(obj.collider2D) {
					if(obj.collider2D.OverlapPoint(mousePosition)) {
						if(i > 0 && i < pack.Length - 1 && GameController.instance.IsLevelUnlocked( 0, i - 1 )) {
							// With the cart's lid raised, a held press doesn't push the cart down.
							if(packBack[i-1].transform.position.y >= 0.05f) {
								// somehow fix the bug where the click gets buffered...
								
								canTouch = false;
							}
						}
						
						if(Input.GetMouseButtonUp(0)) {
							// Tapping the focused entry acts on it: the title scrolls to the first
							// cart, an unlocked cart opens its lid, a locked one goes to StartPack
							// (which plays the locked sound), and the ads slot is clicked.
							if(currentTarget == i) {
								if(i == 0) {
									currentTarget = 1;
									scrollTarget = transform.position - pack[currentTarget].transform.position;
								}
								else if(i < pack.Length - 1) {
									if( GameController.instance.IsLevelUnlocked( 0, i - 1 ) ) {
										DisplaySubMenu(i-1);
									}
									else {
										StartPack( i - 1, true );
									}
								}
								else {
									ads.Clicked();
								}
							}
							else {
								// Tapping any other entry only scrolls to it.
								currentTarget = i;
								scrollTarget = transform.position - pack[currentTarget].transform.position;
							}
						}
						
						if(i > 0 && i < pack.Length - 1 && Input.GetMouseButton(0) && canTouch) {
							// Held press over a cart dips it by 0.02 as press feedback.
							obj.transform.position = new Vector3(obj.transform.position.x, -0.02f, obj.transform.position.z);
						}
					}
				}
			}
		}
		
		// Hardware "Back" key
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape returns to the title first, and only asks to exit from the title.
			if(currentTarget != 0) {
				currentTarget = 0;
				scrollTarget = transform.position - pack[currentTarget].transform.position;
			}
			else {
				Utils.ShowExitConfirm();
			}
		}
	}
	
	public void Quit() {
		Application.Quit();
	}
	
    void DisplaySubMenu(int packIndex) {
		// Opens only when the back lid is down (y below 0.05), so a second tap while it is raised
		// does nothing. The cart shows its inside sprite under the lids.
		if(packBack[packIndex].transform.position.y < 0.05f) {
			var thisPack = pack[packIndex + 1];
			var sr = Utils.GetSpriteRenderer(thisPack);
			
			sr.sprite = insideCardSprite;
				
			packBack[packIndex].renderer.enabled = true;
			packFront[packIndex].renderer.enabled = true;
			
			packLidState[packIndex] = true;
			packLidAnimStart[packIndex] = Time.timeSinceLevelLoad;
			
			cardMenu[packIndex].Show();
			
			// play sfx
			
			audio.clip = select;
			audio.volume = 1f;
			audio.pitch = 1f;
			
			if( GameController.instance.IsSfxEnabled() ) {
				audio.Play();
			}
		}
    }
    
    public void HideSubMenu(int packIndex) {
		// Ignored until the open tween has finished. Otherwise it restarts the timer, so
		// UpdatePackLid plays the close tween from zero.
		if(cartBackOut.Length() <= Time.timeSinceLevelLoad - packLidAnimStart[packIndex]) {
			packLidAnimStart[packIndex] = Time.timeSinceLevelLoad;
			
			packLidState[packIndex] = false;
		}
    }
    
    public bool IsSubMenuEnabled(int packIndex) {
		// Compares elapsed time since the last lid start with the open tween's length; it doesn't
		// read packLidState.
		return cartBackOut.Length() <= Time.timeSinceLevelLoad - packLidAnimStart[packIndex];
	}

	public void StartPack(int packIndex, bool reset) {
		// packIndex == 0 -> world 1
		// packIndex == 1 -> world 2
		
		// check if world is locked
		
		if(packIndex > 0) {
			// A pack needs the previous one finished; otherwise only the locked sound plays and no
			// scene change starts.
			if(!GameController.instance.IsPackFinished(packIndex - 1)) {
				// play locked sfx
				
				audio.clip = locked;
				audio.pitch = 1f;
				audio.volume = 1f;

				// reset game controller
				GameController.instance.Reset();
				
				if( GameController.instance.IsSfxEnabled() ) {
					audio.Play();
				}
				
				// return error state
				
				return;
			}
		}

		// Music for pack indices 0 to 2; other indices keep the current music.
		if(packIndex == 0) {
			GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic1);
		}
		else if(packIndex == 1) {
			GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic2);
		}
		else if(packIndex == 2) {
			GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.BackgroundMusic3);
		}

		GameController.instance.SetCurrentPack(packIndex);

		transition.Fade(TransitionController.State.FadeIn);
		// Update waits on this flag for the fade to end, then loads the Level scene.
		starting = true;
		
		// play sfx
		
		audio.clip = select;
		audio.volume = 1f;
		audio.pitch = 1f;
		
		if( GameController.instance.IsSfxEnabled() ) {
			audio.Play();
		}
	}

	public void GoToCredits() {
		transition.Fade(TransitionController.State.FadeIn);
		// Same hand-off as starting, but Update loads the Credits scene.
		credits = true;

		audio.clip = select2;
		audio.volume = 1f;
		audio.pitch = 1f;
		
		if( GameController.instance.IsSfxEnabled() ) {
			audio.Play();
		}
	}
	
	// Scroll related

	Vector3 getClosestPack() {
		var target = Vector3.zero;
		
		// Linear scan for the entry with the smallest |x|. Strict < keeps the first on ties.
		// currentTarget is set as a side effect, and with no packs it returns zero and leaves it
		// unchanged.
		var curDistance = float.MaxValue;
		
		for(int i = 0; i < pack.Length; i++) {
			var obj = pack[i];
			var dist = Mathf.Abs(obj.transform.position.x);
			
			if(dist < curDistance) {
				curDistance = dist;
				
				target = transform.position - obj.transform.position;
				
				currentTarget = i;
			}
		}
		
		return target;
	}
	
	void UpdateChirp() {
		if(currentTarget == 0) {
			// Counts time in 1/30 s steps. Chirps fire at steps divisible by 200 or equal to 24
			// mod 78, e.g. 0.8 s (step 24) and about 6.67 s (step 200).
			int timeStamp = (int)(Time.timeSinceLevelLoad * 30);
			
			if(timeStamp % 200 == 0 || timeStamp % 78 == 24) {
				// A step lasts several frames, so isPlaying stops the same chirp restarting. The
				// AudioSource is shared, so every play sets clip, volume and pitch again.
				if(!audio.isPlaying) {
					audio.clip = chirp;
					audio.volume = 0.2f;
					// Random.value in [0, 1] gives a pitch between 0.75 and 1.25.
					audio.pitch = 1.0f + (0.5f - Random.value) * 0.5f;
					
					if( GameController.instance.IsSfxEnabled() ) {
						audio.Play();
					}
				}
			}
		}
	}
}
