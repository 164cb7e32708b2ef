/*
 * Picks one of three frame sets by the current pack, with any pack other than 0 or 1 using the
 * third, and advances it every frame on this object's sprite renderer.
 */
using UnityEngine;

public class FinishAnimationController : MonoBehaviour 
{
	public Sprite[] pack1Frames;
	public Sprite[] pack2Frames;
	public Sprite[] pack3Frames;
	
	protected FrameAnimation anim = new FrameAnimation();
	
	private void Start()
	{
		if (GameController.instance.GetCurrentPack () == 0)
		{
			anim.Init(pack1Frames, 12, true);
		}
		else if (GameController.instance.GetCurrentPack () == 1)
		{
			anim.Init(pack2Frames, 12, true);
		}
		else
		{
			anim.Init(pack3Frames, 12, true);
		}
	}
	
	private void Update()
	{
		anim.UpdateAnimation(Utils.GetSpriteRenderer(this.gameObject));
	}
}
