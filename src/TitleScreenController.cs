using System;
using UnityEngine;

/// <summary>
/// Plays a bird call at irregular moments and, on a tap, fades in and loads PackSelection once the
/// fade ends.
/// </summary>
public class TitleScreenController : MonoBehaviour
{
	public TransitionController transition;

	bool starting;

	protected AudioSource audio;

	/**
	 * Constructors
	 */
	public TitleScreenController()
	{
	}

	/**
	 * MonoBehaviour functions
	 */
	void Start()
	{
		transition.Fade(TransitionController.State.FadeOut);
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/bird") as AudioClip;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && transition.getState() == TransitionController.State.None)
		{
			transition.Fade(TransitionController.State.FadeIn);
			starting = true;
		}
		
		// A tap counts once the opening fade-out has ended, so the level loads only after the
		// fade-in set on the tap finishes.
		if (starting && transition.getState() == TransitionController.State.None)
		{
			Application.LoadLevel("PackSelection");
		}
		
		int time = (int)(Time.timeSinceLevelLoad * 100);
		// Hundredths of a second: fires at 0, 2, 4 s and at 0.24, 1.02, 1.80 s, only on frames
		// landing on those exact ticks.
		if (time % 200 == 0 || time % 78 == 24)
		{
			if (!audio.isPlaying)
			{
				audio.volume = 1f;
				audio.pitch = 1f + (0.5f - UnityEngine.Random.value) * 0.5f;
				if (GameController.instance.IsSfxEnabled())
				{
					audio.Play();
				}
			}
		}
	}
}
