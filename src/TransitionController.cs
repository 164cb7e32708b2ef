/*
 * Covers the camera view with a grid of tile sprites and plays a frame animation across all of
 * them to fade the screen in or out. The state field drives Update: FadeIn animates the
 * in-sprites, FadeOut animates the out-sprites, and each returns to None when its animation
 * finishes. Fade starts a new fade only from None, so callers poll getState until it reads None.
 * displayLevelText holds the covered screen under a level banner before the fade-out runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransitionController : MonoBehaviour
{
	public GameObject camera;
	public GameObject transitionTilePrefab;
	public Sprite[] inSprites;
	public Sprite[] outSprites;
	public GameObject[] levelTextSprites;

	protected int w;
	protected int h;

	protected State state;

	protected FrameAnimation transitionIn = new FrameAnimation();
	protected FrameAnimation transitionOut = new FrameAnimation();

	protected int displayTextTime;
	protected GameObject levelText;

	protected List<GameObject> tiles = new List<GameObject>();

	/**
	 * Constructors
	 */
	public TransitionController()
	{
	}

	/**
	 * MonoBehaviour functions
	 */
	void Start()
	{
		transitionIn.Init(inSprites, 30, false, true);
		transitionOut.Init(outSprites, 30, false, true);

		// Tiles are 0.16 units, so this fits the full view height plus 4 spare rows. With
		// orthographicSize 1.2 on 1920x1080, h = 15 + 4 = 19 and w = 19*1920/1080 = 33 after
		// integer division.
		h = (int)(camera.camera.orthographicSize / 0.16f * 2) + 4;
		w = h * Screen.width / Screen.height;

		for (int i = 0; i < w * h; ++i)
		{
			// Column i % w and row i / w are shifted by half the grid size, so the grid is centred
			// on the origin.
			float x = i % w * 0.16f - w * 0.16f / 2;
			float y = i / w * 0.16f - h * 0.16f / 2;
			GameObject tile = Instantiate(transitionTilePrefab) as GameObject;
			tile.transform.position = new Vector3(x, y, -9.5f);
			tile.transform.parent = camera.transform;
			SpriteRenderer r = tile.renderer as SpriteRenderer;
			r.enabled = false;
			tiles.Add(tile);
		}
	}
	
	void Update()
	{
		if (state == State.FadeIn)
		{
			transitionIn.UpdateAnimation();
			foreach (GameObject tile in tiles)
			{
				SpriteRenderer r = tile.renderer as SpriteRenderer;
				if (transitionIn.IsFinished())
				{
					// Once the fade-in is finished, tiles stay enabled on the last in-sprite,
					// which keeps the screen covered.
					transitionIn.Animate(r, inSprites.Length - 1);
				}
				else
				{
					r.enabled = true;
					transitionIn.Animate(r, transitionIn.getIndex());
				}
			}
			if (transitionIn.IsFinished())
			{
				state = State.None;
			}
		}
		else if (state == State.FadeOut)
		{
			// While the banner shows, the out animation is reset every frame, so the tiles hold
			// its first frame over the screen.
			if (displayTextTime > 0)
			{
				displayTextTime--;
				
				levelText.transform.position =
						new Vector3(
								camera.transform.position.x,
								camera.transform.position.y,
								-9.6f
						);
						
				if (displayTextTime <= 0)
				{
					levelText.renderer.enabled = false;
				}
				
				transitionOut.Reset();
			}
			else
			{
				transitionOut.UpdateAnimation();
			}

			foreach (GameObject tile in tiles)
			{
				SpriteRenderer r = tile.renderer as SpriteRenderer;
				if (transitionOut.IsFinished())
				{
					r.enabled = false;
				}
				else
				{
					r.enabled = true;
					transitionOut.Animate(r, transitionOut.getIndex());
				}
			}
			if (transitionOut.IsFinished())
			{
				state = State.None;
			}
		}
	}

	/**
	 * Event functions
	 */
	public void Fade(State state)
	{
		// A request made while a fade is still running is dropped.
		if (this.state == State.None)
		{
			this.state = state;
			switch (state)
			{
				case State.FadeIn:
					transitionIn.Reset();
					break;
				case State.FadeOut:
					transitionOut.Reset();
					break;
				default:
					break;
			}
		}
	}
	
	public State getState()
	{
		return state;
	}
	
	public void addOffset(Vector3 offset)
	{
		foreach (GameObject tile in tiles)
		{
			tile.transform.position += offset;
		}
	}
	
	public void displayLevelText()
	{
		displayTextTime = 30;
		levelText = Instantiate(
			levelTextSprites[GameController.instance.getCurrentLevel()]) as GameObject;
		levelText.transform.position =
				new Vector3(
						camera.transform.position.x,
						camera.transform.position.y,
						-9.6f
				);
		Fade(State.FadeOut);
	}

	/**
	 * Types
	 */
	public enum State
	{
		None,
		FadeIn,
		FadeOut
	}
}
