/*
 * Runs the end-of-game screen. Start fades the transition out, plays the title music, fills three
 * keyframe tweens, stores the dove count for the current pack, submits a score, reports a platform
 * achievement and places the buttons. Each Update samples the tweens at Time.timeSinceLevelLoad,
 * fires a timed chain of sounds, starts the eyes animation once, fades in the colour layer, and
 * then handles button presses before sliding the buttons into place. Escape or the play button
 * starts a fade-in and sets starting. Once the transition reports None, the game state is reset,
 * the next pack is unlocked and PackSelection is loaded.
 */
using UnityEngine;

public class GameEndingController : MonoBehaviour {
    public TransitionController transition;
    public GameObject head;
    public GameObject vr;
    public GameObject eyes;
    public GameObject colourLayer;
    public GameObject bird1;
    public GameObject bird2;

    public Sprite[] gameCenterStates;
    public GameObject gameCenter;

    public Sprite[] facebookStates;
    public GameObject facebook;

    public Sprite[] twitterStates;
    public GameObject twitter;

    public Sprite[] shareStates;
    public GameObject share;

    public Sprite[] playStates;
    public GameObject play;
    
    public Sprite[] achievementsStates;
    public GameObject achievements;
    
    public Sprite[] googleLeaderboardStates;
    public GameObject googleLeaderboard;

    /// <summary>
    /// Each tween is a list of states, each pairing a duration with a position, and is sampled by
    /// GetState with the seconds since level load; birdTween drives bird1 only, and bird2 is
    /// mirrored from it.
    /// </summary>
    protected Tween headTween = new Tween();
    protected Tween vrTween = new Tween();
    protected Tween birdTween = new Tween();
    /// <summary>
    /// These are times in seconds since level load. The colour layer fades from 3.4 s to 3.9 s, and
    /// the buttons start sliding in after 4 s.
    /// </summary>
    protected float eyesAnimTime = 3.1666667f;
    protected float colorLayerTime = 3.4f;
    protected float colorLayerDuration = 0.5f;
    protected float socialButtonAppearTime = 4f;
    /// <summary>
    /// This is the vertical offset added to every button's y. It starts at -3, which puts the
    /// buttons at y = -3.8, below their resting y of -0.8, and LayoutSocialButtons shrinks it
    /// toward 0.
    /// </summary>
    protected float socialButtonOffset = -3f;
    /// <summary>
    /// UpdateSocialButtons sets this to true when the pointer is over any active button with a
    /// collider, whether or not a mouse button is down.
    /// </summary>
    protected bool buttonPressed;
    protected bool starting;
    protected bool eyesAnimatedStarted;
    /// <summary>
    /// This is a step counter for the four timed sounds: 0 plays a chirp at 0.45 s, 1 plays a chirp
    /// at 0.75 s, 2 plays "sfx/vr" at 2.25 s and 3 plays "sfx/color" at 3.35 s.
    /// </summary>
    protected int chirpPlayedCount;

    protected AudioSource audio;

    // Use this for initialization
    void Start () {
        transition.Fade(TransitionController.State.FadeOut);

        GameController.instance.PlayBackgroundMusic(GameController.BackgroundMusic.TitleScreen);

        // Animations
        vrTween.states.Add(new Tween.TweenState { duration = 1.9333333f, def = new Tween.ObjectDef { position = new Vector3(0.08703887f, 0.2647391f, -1f) } });
        vrTween.states.Add(new Tween.TweenState { duration = 0.33333334f, def = new Tween.ObjectDef { position = new Vector3(0.08703887f, 0.2647391f, -1f) } });
        vrTween.states.Add(new Tween.TweenState { duration = 0.06666667f, def = new Tween.ObjectDef { position = new Vector3(0.08703887f, 0.3147391f, -1f) } });
        vrTween.states.Add(new Tween.TweenState { duration = 0.7f, def = new Tween.ObjectDef { position = new Vector3(0.08703887f, 0.3147391f, -1f) } });
        vrTween.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0.08703887f, 0.8247391f + 0.725f, -1f) } });

        // The head durations add up to about 2.53 s. The head lifts 0.05 with the vr, dips to
        // 0.1432576 and settles at 0.20325759.
        headTween.states.Add(new Tween.TweenState { duration = 1.9333333f, def = new Tween.ObjectDef { position = new Vector3(0.08728513f, 0.1582576f, -0.5f) } });
        headTween.states.Add(new Tween.TweenState { duration = 0.33333334f, def = new Tween.ObjectDef { position = new Vector3(0.08728513f, 0.1582576f, -0.5f) } });
        headTween.states.Add(new Tween.TweenState { duration = 0.06666667f, def = new Tween.ObjectDef { position = new Vector3(0.08728513f, 0.2082576f, -0.5f) } });
        headTween.states.Add(new Tween.TweenState { duration = 0.2f, def = new Tween.ObjectDef { position = new Vector3(0.08728513f, 0.1432576f, -0.5f) } });
        headTween.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0.08728513f, 0.20325759f, -0.5f) } });

        // The bird comes in from off to the upper left at (-3.3, 1.6), lands at (-0.49, 0), hops
        // 0.05 with the vr and head, and ends up at y = 1.285.
        birdTween.states.Add(new Tween.TweenState { duration = 1.9333333f, def = new Tween.ObjectDef { position = new Vector3(-3.3f, 1.6f, -0.5f) } });
        birdTween.states.Add(new Tween.TweenState { duration = 0.33333334f, def = new Tween.ObjectDef { position = new Vector3(-0.49f, 0f, -0.5f) } });
        birdTween.states.Add(new Tween.TweenState { duration = 0.06666667f, def = new Tween.ObjectDef { position = new Vector3(-0.49f, 0.05f, -0.5f) } });
        birdTween.states.Add(new Tween.TweenState { duration = 0.7f, def = new Tween.ObjectDef { position = new Vector3(-0.49f, 0.05f, -0.5f) } });
        birdTween.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(-0.49f, 1.285f, -0.5f) } });

        // Color layer
        Utils.GetSpriteRenderer(colourLayer).color = new Color(1f, 1f, 1f, 0f);

        GameController.instance.shouldStartEndScreen = false;

        // The current pack's count is stored first, so the score submitted next already includes
        // it when the current pack is 0, 1 or 2.
        GameController.instance.SetDoveCollectedInPack(GameController.instance.GetCurrentPack(), GameController.instance.totalDoveCollected);
        Utils.SubmitScore(GameController.instance.GetDoveCollectedInPack(0) + GameController.instance.GetDoveCollectedInPack(1) + GameController.instance.GetDoveCollectedInPack(2));

        // The achievement id depends on the platform string, and any platform other than "ios" or
        // "android" reports nothing.
        if (GameController.instance.getPlatform() == "ios") {
            Utils.ReportAchievement("thirdPack");
        } else if (GameController.instance.getPlatform() == "android") {
            Utils.ReportAchievement("ANDROID_ACHIEVEMENT_THIRD_PACK");
        }

        // Apply social button layout
        LayoutSocialButtons();

        // The same source plays all four timed sounds. It starts with the bird clip, and Update
        // swaps the clip at steps 2 and 3.
        audio = gameObject.AddComponent<AudioSource>();
        audio.clip = Resources.Load("sfx/bird") as AudioClip;
    }
	
	// Update is called once per frame
	void Update () {

        // Positions come only from the time since level load, so the sequence restarts whenever
        // the scene is loaded.
        vr.transform.position = vrTween.GetState(Time.timeSinceLevelLoad).position;
        head.transform.position = headTween.GetState(Time.timeSinceLevelLoad).position;
        bird1.transform.position = birdTween.GetState(Time.timeSinceLevelLoad).position;
        // bird2 mirrors bird1 about x = 0.09: x' = 0.18 - x, so bird1 at -0.49 puts bird2 at 0.67.
        bird2.transform.position = new Vector3(0.18f - bird1.transform.position.x, bird1.transform.position.y, bird1.transform.position.z);

        // Each block requires the count left by the previous one, so the sounds fire once each and
        // in order. The count still advances when sound effects are off, so later steps do not
        // stall.
        if (chirpPlayedCount == 0 && Time.timeSinceLevelLoad >= 0.45f) {
            audio.volume = 0.75f;
            if (GameController.instance.IsSfxEnabled()) {
                audio.Play();
            }
            chirpPlayedCount++;
        }

        if (chirpPlayedCount == 1 && Time.timeSinceLevelLoad >= 0.75f) {
            audio.volume = 0.7f;
            if (GameController.instance.IsSfxEnabled()) {
                audio.Play();
            }
            chirpPlayedCount++;
        }           

        // From this step on the source holds "sfx/vr" instead of the chirp clip.
        if (chirpPlayedCount == 2 && Time.timeSinceLevelLoad >= 2.25f) {
            audio.volume = 1f;
            audio.clip = Resources.Load("sfx/vr") as AudioClip;
            if (GameController.instance.IsSfxEnabled()) {
                audio.Play();
            }
            chirpPlayedCount++;
        }

        // This sound plays at 3.35 s, just before the colour layer starts fading at 3.4 s.
        if (chirpPlayedCount == 3 && Time.timeSinceLevelLoad >= 3.35f) {
            audio.volume = 1f;
            audio.clip = Resources.Load("sfx/color") as AudioClip;
            if (GameController.instance.IsSfxEnabled()) {
                audio.Play();
            }
            chirpPlayedCount++;
        }

        // The eyes animation starts once, at about 3.17 s. Rebind resets the Animator before the
        // "eyes_anim" state is played from its start.
        if (!eyesAnimatedStarted && Time.timeSinceLevelLoad >= eyesAnimTime) {
            Animator eyesAnimator = eyes.GetComponent<Animator>();
            eyesAnimator.Rebind();
            eyesAnimator.Play(Animator.StringToHash("eyes_anim"));
            eyesAnimatedStarted = true;
        }

        // Alpha runs linearly from 0 to 1 over the window. For example, at t = 3.65 it is (3.65 -
        // 3.4) / 0.5 = 0.5. Outside the window the colour is left as it is.
        if (Time.timeSinceLevelLoad >= colorLayerTime && Time.timeSinceLevelLoad <= colorLayerTime + colorLayerDuration) {
            Utils.GetSpriteRenderer(colourLayer).color = new Color(1f, 1f, 1f, (Time.timeSinceLevelLoad - colorLayerTime) / colorLayerDuration);
        }

        // Button input is read before the layout runs, so a press is tested against the positions
        // and active states left by the previous frame.
        UpdateSocialButtons();

        LayoutSocialButtons();

        if (Input.GetKeyDown(KeyCode.Escape)) {
            transition.Fade(TransitionController.State.FadeIn);
            starting = true;
        }
        // The reset and the scene load wait until the fade-in has finished and the transition
        // state is back to None.
        if (starting && transition.getState() == TransitionController.State.None) {
            GameController.instance.Reset();
            GameController.instance.UnlockNextPack();
            Application.LoadLevel("PackSelection");
        }
    }

    /// <summary>
    /// Compares the pointer's world position with each active button's collider, shows the pressed
    /// sprite while the mouse is held or released over a button, and runs the button's action on
    /// release. The two arrays are parallel: 0 gameCenter, 1 twitter, 2 facebook, 3 share, 4 play,
    /// 5 achievements, 6 googleLeaderboard. Adding a button means changing both arrays and the
    /// index checks. Each state array needs at least two sprites, normal at [0] and pressed at [1].
    /// </summary>
    void UpdateSocialButtons() {
        Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        buttonPressed = false;

        GameObject[] buttons = new GameObject[] { gameCenter, twitter, facebook, share, play, achievements, googleLeaderboard };
        Sprite[][] states = new Sprite[][] { gameCenterStates, twitterStates, facebookStates, shareStates, playStates, achievementsStates, googleLeaderboardStates };

        for (int i = 0; i < buttons.Length; i++) {
            // Buttons that LayoutSocialButtons deactivated are skipped, and their sprites are left
            // as they are.
            if (buttons[i].activeSelf) {
                Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][0];
                // A button without a Collider2D never shows as pressed and never acts.
                if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(mousePosition)) {
                    if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
                        Utils.GetSpriteRenderer(buttons[i]).sprite = states[i][1];
                    }
                    // The action fires only when the button is released while the pointer is over
                    // it. Indices 0 (gameCenter) and 6 (googleLeaderboard) both open the
                    // leaderboard.
                    if (Input.GetMouseButtonUp(0)) {
                        if (i == 0 || i == 6) {
                            Utils.ShowLeaderboard();
                        } else if (i == 1) {
                            Utils.SocialShareWithScreenshot("twitter", "Finally beat 8bit Doves! Super hard but fun! www.8bitdoves.example #Ralnozo #Retro #8bitDoves");
                        } else if (i == 2) {
                            Utils.SocialShareWithScreenshot("facebook", "Finally beat 8bit Doves! Super hard but fun! www.8bitdoves.example #Ralnozo #Retro #8bitDoves");
                        } else if (i == 3) {
                            Utils.SocialShare("All", "Finally beat 8bit Doves! Super hard but fun! www.8bitdoves.example #Ralnozo #Retro #8bitDoves");
                        } else if (i == 4) {
                            // The play button does the same as Escape: it fades in, and Update
                            // loads the next scene once the fade is done.
                            transition.Fade(TransitionController.State.FadeIn);
                            starting = true;
                        }  else if (i == 5) {
                            Utils.ShowAchievements();
                        }
                    }
                    buttonPressed = true;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            transition.Fade(TransitionController.State.FadeIn);
            starting = true;
        }
    }
	
    /// <summary>
    /// Places the visible buttons along the bottom edge, relative to the camera's corners.
    /// Left-side buttons start at BottomLeft.x + 0.24 and are spaced 0.32 apart, play sits at
    /// BottomRight.x - 0.6, and all use y = -0.8 + offset and z = -3. The buttons shown depend on
    /// the platform string.
    /// </summary>
    void LayoutSocialButtons() {
        if (Time.timeSinceLevelLoad > socialButtonAppearTime) {
            // After 4 s the offset keeps 85% of its value on each call: -3, then -2.55, then
            // -2.1675, and so on, easing the buttons up toward y = -0.8.
            socialButtonOffset -= socialButtonOffset * 0.15f;
        }

        string platform = GameController.instance.getPlatform();
        // On iOS, gameCenter, facebook and twitter sit in three left slots. This branch does not
        // touch googleLeaderboard.
        if (platform == "ios") {
            share.SetActive(false);
            achievements.SetActive(false);
            gameCenter.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f, -0.8f + socialButtonOffset, -3f);
            facebook.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f + 0.32f, -0.8f + socialButtonOffset, -3f);
            twitter.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f + 0.64f, -0.8f + socialButtonOffset, -3f);
            play.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomRight).x - 0.6f, -0.8f + socialButtonOffset, -3f);
        } else if (platform == "android") {
            twitter.SetActive(false);
            facebook.SetActive(false);
            gameCenter.SetActive(false);
            
            // If there is no signed user
            if (!Utils.IsPlayerSignedIn())
            {
                googleLeaderboard.SetActive(false);
                achievements.SetActive(false);
                share.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f, -0.8f + socialButtonOffset, -3f);
            }
            else
            {
                googleLeaderboard.SetActive(true);
                achievements.SetActive(true);
                googleLeaderboard.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f, -0.8f + socialButtonOffset, -3f);
                achievements.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f + 0.64f, -0.8f + socialButtonOffset, -3f);
                share.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f + 0.32f, -0.8f + socialButtonOffset, -3f);
            }
            play.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomRight).x - 0.6f, -0.8f + socialButtonOffset, -3f);
        } else if (platform == "kindle") {
            twitter.SetActive(false);
            facebook.SetActive(false);
            gameCenter.SetActive(false);
            share.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomLeft).x + 0.24f, -0.8f + socialButtonOffset, -3f);
            play.transform.position = new Vector3(Utils.GetCorner(Utils.Corner.BottomRight).x - 0.6f, -0.8f + socialButtonOffset, -3f);
        } else {
            gameCenter.SetActive(false);
            share.SetActive(false);
            twitter.SetActive(false);
            facebook.SetActive(false);
        }
    }
}
