/*
 * Pins a cog button to the camera's top-right corner and uses it, or Escape, to toggle a pause
 * menu built from prefabs. Time.timeScale is the shared pause flag: 1 means running and 0 means
 * paused. Update first handles the cog toggle, but only while the level's transition is idle.
 * While paused, it then handles the play, restart and exit buttons. The stripe's GameObject
 * doubles as the marker for whether the menu currently exists.
 */
using UnityEngine;

public class PauseController : MonoBehaviour {

	public LevelController level;
	public Sprite[] cogButtonStates;
	public GameObject stripePrefab;
	public GameObject exitPrefab;
	public GameObject restartPrefab;
	public GameObject playPrefab;
	public Sprite[] exitButtonStates;
	public Sprite[] restartButtonStates;
	public Sprite[] startButtonStates;
	protected PauseElement stripe;
	protected PauseElement exit;
	protected PauseElement restart;
	protected PauseElement play;
	protected AudioSource audio;
	public bool cogPressed;

	// Use this for initialization
	void Start () 
	{
		Vector3 corner = Utils.GetCorner(Utils.Corner.TopRight);
		// The offset insets the cog 0.16 units from the corner. Update repeats this so the button
		// follows the camera.
		transform.position = Camera.main.transform.position + corner + new Vector3(-0.16f, -0.16f, 1f);
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/select2") as AudioClip;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Cleared every frame; it is set again only while the cog is held during an idle
		// transition.
		cogPressed = false;
		Vector3 corner = Utils.GetCorner(Utils.Corner.TopRight);
		transform.position = Camera.main.transform.position + corner + new Vector3(-0.16f, -0.16f, 1f);
		bool esc = Input.GetKeyDown(KeyCode.Escape);
		SpriteRenderer renderer = (SpriteRenderer) GetComponent<Renderer>();
		renderer.sprite = cogButtonStates[0];
		if (level.transition.getState() == TransitionController.State.None)
		{
			Vector2 inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (Input.GetMouseButton(0) && GetComponent<Collider2D>().OverlapPoint(inputPos))
			{
				renderer.sprite = cogButtonStates[1];
				cogPressed = true;
			}
			if( esc || Input.GetMouseButtonUp(0))
			{
				// A mouse release toggles only if the pointer is still over the cog. Escape
				// toggles wherever the pointer is.
				if (GetComponent<Collider2D>().OverlapPoint(inputPos) || esc)
				{
					// Any scale other than exactly 1 counts as paused here, so this branch resumes
					// the game.
					if(Time.timeScale == 1)
					{
						DisplayPauseMenu();
						Time.timeScale = 0;
					}
					else
					{
						Time.timeScale = 1;
						DestroyPauseMenu();
					}
					if (GameController.instance.IsSfxEnabled())
					{
						audio.Play();
					}
				}
			}
		}
		if(Time.timeScale == 0)
		{
			// If time is frozen with no menu built, the menu is created here, before the buttons
			// are read below.
			if(stripe.gameObject == null)
			{
				DisplayPauseMenu();
			}
			Vector2 inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Every button is reset to its normal sprite each frame and swapped to its pressed
			// sprite only while held over it.
			play.spriteRenderer.sprite = startButtonStates[0];
			exit.spriteRenderer.sprite = exitButtonStates[0];
			restart.spriteRenderer.sprite = restartButtonStates[0];
			if(Input.GetMouseButton(0))
			{
				if(play.gameObject.collider2D.OverlapPoint(inputPos))
				{
					play.spriteRenderer.sprite = startButtonStates[1];
				}
				if(restart.gameObject.collider2D.OverlapPoint(inputPos))
				{
					restart.spriteRenderer.sprite = restartButtonStates[1];
				}
				if(exit.gameObject.collider2D.OverlapPoint(inputPos))
				{
					exit.spriteRenderer.sprite = exitButtonStates[1];
				}
			}
			// Checks run in the order play, restart, exit. The first hit returns at once, so the
			// destroyed buttons are not read again this frame.
			if(Input.GetMouseButtonUp(0))
			{
				if(play.gameObject.collider2D.OverlapPoint(inputPos))
				{
					DestroyPauseMenu();
					Time.timeScale = 1;
					if (GameController.instance.IsSfxEnabled())
					{
						audio.Play();
					}
					return;
				}
				if(restart.gameObject.collider2D.OverlapPoint(inputPos))
				{
					DestroyPauseMenu();
					level.Restart();
					Time.timeScale = 1;
					if (GameController.instance.IsSfxEnabled())
					{
						audio.Play();
					}
					return;
				}
				if(exit.gameObject.collider2D.OverlapPoint(inputPos))
				{
					DestroyPauseMenu();
					level.Exit();
					Time.timeScale = 1;
					if (GameController.instance.IsSfxEnabled())
					{
						audio.Play();
					}
					return;
				}
			}
		}
	}
	
	void DisplayPauseMenu()
	{
		// The stripe acts as the guard, so repeated calls never spawn a second menu.
		if(stripe.gameObject != null)
		{
			return;
		}
		stripe.gameObject = Instantiate(stripePrefab) as GameObject;
		// The stripe is stretched 20 wide behind the buttons at depth 1.6. The buttons sit at x
		// 0.64, 0 and -0.64 at depth 1.3.
		stripe.gameObject.transform.position = Camera.main.transform.position + new Vector3(0f, -0.48f, 1.6f);
		stripe.gameObject.transform.localScale = new Vector3(20f, 1.1f, 1f);
		
		play.gameObject = Instantiate(playPrefab) as GameObject;
		play.gameObject.transform.position = Camera.main.transform.position + new Vector3(0.64f, -0.48f, 1.3f);
		play.spriteRenderer = play.gameObject.renderer as SpriteRenderer;
		
		restart.gameObject = Instantiate(restartPrefab) as GameObject;
		restart.gameObject.transform.position = Camera.main.transform.position + new Vector3(0f, -0.48f, 1.3f);
		restart.spriteRenderer = restart.gameObject.renderer as SpriteRenderer;
		
		exit.gameObject = Instantiate(exitPrefab) as GameObject;
		exit.gameObject.transform.position = Camera.main.transform.position + new Vector3(-0.64f, -0.48f, 1.3f);
		exit.spriteRenderer = exit.gameObject.renderer as SpriteRenderer;
	}
	
	void DestroyPauseMenu()
	{
		Destroy (stripe.gameObject);
		Destroy (play.gameObject);
		Destroy (restart.gameObject);
		Destroy (exit.gameObject);
		// Only the stripe is nulled because it alone is the "menu exists" check.
		stripe.gameObject = null;
	}
	
    /// <summary>
    /// Applies the same press test as cogPressed, but evaluated on demand and without the
    /// transition check.
    /// </summary>
    public bool isFingerOnCog()
    {
        Vector2 inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return Input.GetMouseButton(0) && GetComponent<Collider2D>().OverlapPoint(inputPos);
    }

	public struct PauseElement
	{
		public GameObject gameObject;
		public Vector3 targetPosition;
		public SpriteRenderer spriteRenderer;
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// pauseStatus is not read, so both pausing and resuming the app freeze the game and show
		// the menu when no transition is running.
		if (level.transition.getState() == TransitionController.State.None)
		{
			DisplayPauseMenu();
			Time.timeScale = 0;
		}
	}
}
