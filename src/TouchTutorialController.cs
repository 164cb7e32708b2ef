/*
 * Shows two animated finger sprites near the bottom corners of the screen as a touch hint, but
 * only on the first level of the first pack while the player is in its None state. In any other
 * case both are hidden each frame.
 */
using UnityEngine;

public class TouchTutorialController : MonoBehaviour
{
	public PlayerController player;

	public Sprite[] animFrames;

	public GameObject left;
	public GameObject right;

	protected FrameAnimation fingerLeft = new FrameAnimation();
	protected FrameAnimation fingerRight = new FrameAnimation();

	/**
	 * Constructors
	 */
	public TouchTutorialController()
	{
	}
	
	/**
	 * MonoBehaviour functions
	 */
	void Start()
	{
		fingerLeft.Init(animFrames, 12, true);
		fingerRight.Init(animFrames, 12, true);
		// Both fingers share the same frames and rate, so this offset of 4 keeps the right finger
		// out of step with the left.
		fingerRight.setFrameOffset(4);
		
		Vector2 offset = Utils.GetCorner(Utils.Corner.BottomLeft);
		left.transform.position =
				new Vector3(offset.x + 0.48f, -0.32f, 2);

		offset = Utils.GetCorner(Utils.Corner.BottomRight);
		right.transform.position =
				new Vector3(offset.x - 0.48f, -0.32f, 2);
	}

	void Update()
	{
		if (player.getState() == PlayerController.PlayerState.None
			&& GameController.instance.getCurrentLevel() == 0
			&& GameController.instance.GetCurrentPack() == 0)
		{
			left.renderer.enabled = true;
			right.renderer.enabled = true;
		
			transform.position = Camera.main.transform.position;

			fingerLeft.UpdateAnimation(
					Utils.GetSpriteRenderer(left)
			);
			fingerRight.UpdateAnimation(
					Utils.GetSpriteRenderer(right)
			);
		}
		else
		{
			left.renderer.enabled = false;
			right.renderer.enabled = false;
		}
	}
}
