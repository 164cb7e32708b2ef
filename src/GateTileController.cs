/*
 * Plays a one-shot 12 fps frame animation when Trigger is called and hides the renderer once it
 * finishes. Reset puts back frame 0 and shows the renderer again.
 */
using UnityEngine;

public class GateTileController : MonoBehaviour {

    public Sprite[] animFrames;

    protected bool animate;
    protected FrameAnimation anim = new FrameAnimation();
    protected SpriteRenderer spriteRenderer;

    // Use this for initialization
    void Start() {
        anim.Init(animFrames, 12f, false);
        spriteRenderer = renderer as SpriteRenderer;
    }
	
    // Update is called once per frame
    void Update() {
        if (animate) {
            anim.UpdateAnimation(spriteRenderer);
            if (anim.IsFinished()) {
                renderer.enabled = false;
            }
        }
    }

    public void Trigger() {
        animate = true;
        anim.Reset();
    }

    public void Reset() {
        // Frame 0 is shown straight away, even though the animation stays stopped.
        anim.Animate(spriteRenderer, 0);
        animate = false;
        renderer.enabled = true;
    }
}
