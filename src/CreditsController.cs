/*
 * Runs the credits screen. Start starts a FadeOut transition, pins the exit, music, sfx and
 * ralnozo buttons to screen corners, and matches the toggle sprites to GameController's saved
 * settings. Until leaving begins, UpdateButtons redraws every button in its idle state each frame,
 * swaps in the Over sprite while the mouse is held over a button, and acts on release. Exit, by
 * button or Escape, plays the select sound, starts a FadeIn transition and sets starting; Update
 * then only waits for the transition before loading the PackSelection scene.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour
{
	public TransitionController transition;
	public GameObject exit;
	public GameObject exitOver;
	public GameObject musicOn;
	public GameObject musicOff;
	public GameObject musicOver;
	public GameObject sfxOn;
	public GameObject sfxOff;
	public GameObject sfxOver;
	public GameObject ralnozoOn;
	public GameObject ralnozoOver;

	/// <summary>
	/// Set once exit begins; from then on buttons are no longer polled.
	/// </summary>
	private bool starting = false;
	protected AudioSource audio;

	private void Start()
	{
		transition.Fade(TransitionController.State.FadeOut);
		exit.transform.position = Utils.GetCorner(Utils.Corner.BottomRight) + new Vector2(-0.01f, 0.02f);
		exitOver.transform.position = Utils.GetCorner(Utils.Corner.BottomRight) + new Vector2(-0.01f, 0.02f);
		exitOver.renderer.enabled = false;
		musicOn.transform.position = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.01f, -0.52f);
		// The Off and Over sprites share the On position, so musicOn's collider is the hit area
		// for the toggle in both states; the sfx sprites are placed the same way.
		musicOff.transform.position = musicOn.transform.position;
		musicOver.transform.position = musicOn.transform.position;
		musicOver.renderer.enabled = false;
		if (GameController.instance.IsMusicEnabled())
		{
			musicOff.renderer.enabled = false;
			musicOn.renderer.enabled = true;
		}
		else
		{
			musicOff.renderer.enabled = true;
			musicOn.renderer.enabled = false;
		}
		sfxOn.transform.position = Utils.GetCorner(Utils.Corner.TopRight) + new Vector2(-0.01f, -1.0f);
		sfxOff.transform.position = sfxOn.transform.position;
		sfxOver.transform.position = sfxOn.transform.position;
		sfxOver.renderer.enabled = false;
		if (GameController.instance.IsSfxEnabled())
		{
			sfxOff.renderer.enabled = false;
			sfxOn.renderer.enabled = true;
		}
		else
		{
			sfxOff.renderer.enabled = true;
			sfxOn.renderer.enabled = false;
		}
		ralnozoOn.transform.position = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.01f, -0.82f);
		ralnozoOver.transform.position = Utils.GetCorner(Utils.Corner.TopLeft) + new Vector2(0.01f, -0.82f);
		ralnozoOver.renderer.enabled = false;
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}

	private void Update()
	{
		if (starting)
		{
			// The scene changes only after the fade ends (None), and button input stops once
			// leaving has begun.
			if (transition.getState() == TransitionController.State.None)
			{
				Application.LoadLevel("PackSelection");
			}
		}
		else
		{
			UpdateButtons();
		}
	}

	private void UpdateButtons()
	{
		Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Every frame starts from the idle look built from current settings, so a pressed sprite
		// shows only while the mouse is still held over that button.
		ralnozoOn.renderer.enabled = true;
		ralnozoOver.renderer.enabled = false;
		exit.renderer.enabled = true;
		exitOver.renderer.enabled = false;
		musicOver.renderer.enabled = false;
		sfxOver.renderer.enabled = false;
		if (GameController.instance.IsSfxEnabled())
		{
			sfxOff.renderer.enabled = false;
			sfxOn.renderer.enabled = true;
		}
		else
		{
			sfxOff.renderer.enabled = true;
			sfxOn.renderer.enabled = false;
		}
		if (GameController.instance.IsMusicEnabled())
		{
			musicOff.renderer.enabled = false;
			musicOn.renderer.enabled = true;
		}
		else
		{
			musicOff.renderer.enabled = true;
			musicOn.renderer.enabled = false;
		}
		// While the mouse is held over a toggle, its On and Off sprites are both hidden so the
		// Over sprite shows alone.
		if (Input.GetMouseButton(0))
		{
			if (ralnozoOn.collider2D.OverlapPoint(pos))
			{
				ralnozoOn.renderer.enabled = false;
				ralnozoOver.renderer.enabled = true;
			}
			if (exit.collider2D.OverlapPoint(pos))
			{
				exit.renderer.enabled = false;
				exitOver.renderer.enabled = true;
			}
			if (musicOn.collider2D.OverlapPoint(pos))
			{
				musicOver.renderer.enabled = true;
				musicOn.renderer.enabled = false;
				musicOff.renderer.enabled = false;
			}
			if (sfxOn.collider2D.OverlapPoint(pos))
			{
				sfxOver.renderer.enabled = true;
				sfxOn.renderer.enabled = false;
				sfxOff.renderer.enabled = false;
			}
		}
		// Actions happen only on release over a button, so pressing on one button and releasing
		// elsewhere does nothing.
		if (Input.GetMouseButtonUp(0))
		{
			if (ralnozoOn.collider2D.OverlapPoint(pos))
			{
				Application.OpenURL("http://www.ralnozo.com");
			}
			if (exit.collider2D.OverlapPoint(pos))
			{
				ExitCredits();
			}
			// The if/else chooses its branch from the setting before it changes, so one release
			// flips music exactly once; the sfx pair below works the same way.
			if (GameController.instance.IsMusicEnabled() && musicOn.collider2D.OverlapPoint(pos))
			{
				musicOn.renderer.enabled = false;
				musicOff.renderer.enabled = true;
				GameController.instance.EnableMusic(false);
			}
			else if (!GameController.instance.IsMusicEnabled() && musicOn.collider2D.OverlapPoint(pos))
			{
				musicOn.renderer.enabled = true;
				musicOff.renderer.enabled = false;
				GameController.instance.EnableMusic(true);
			}
			if (GameController.instance.IsSfxEnabled() && sfxOn.collider2D.OverlapPoint(pos))
			{
				sfxOn.renderer.enabled = false;
				sfxOff.renderer.enabled = true;
				GameController.instance.EnableSfx(false);
			}
			else if (!GameController.instance.IsSfxEnabled() && sfxOn.collider2D.OverlapPoint(pos))
			{
				sfxOn.renderer.enabled = true;
				sfxOff.renderer.enabled = false;
				GameController.instance.EnableSfx(true);
			}
		}
		// Escape leaves the screen the same way as the exit button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ExitCredits();
		}
	}

	/// <summary>
	/// Plays the select sound when sfx are on, then starts the FadeIn transition that Update waits
	/// on.
	/// </summary>
	private void ExitCredits()
	{
		if (GameController.instance.IsSfxEnabled())
		{
			audio.Play();
		}
		transition.Fade(TransitionController.State.FadeIn);
		starting = true;
	}
}
