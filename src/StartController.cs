using UnityEngine;

/// <summary>
/// The start tile: its animation plays once the player takes off.
/// </summary>
public class StartController : MonoBehaviour
{
	public Sprite[] animFrames;

	protected FrameAnimation anim = new FrameAnimation();

	private void Start()
	{
		anim.Init(animFrames, 12, false);
	}

	private void Update()
	{
		if (LevelController.getPlayer().getState() != PlayerController.PlayerState.None)
		{
			anim.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
		}
	}

	public void Reset()
	{
		anim.Reset();
		anim.Animate(Utils.GetSpriteRenderer(gameObject), 0);
	}
}
