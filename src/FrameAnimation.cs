using UnityEngine;

/// <summary>
/// Plays a list of sprites at a fixed rate, looping or once; the frame shown follows the time played.
/// </summary>
public class FrameAnimation
{
	protected Sprite[] frames;
	protected float fps;
	protected bool loop;
	protected bool unscaledTime;
	protected float time;
	protected float frameOffset;

	public void Init(Sprite[] frames, float fps, bool loop)
	{
		Init(frames, fps, loop, false);
	}

	/// <summary>
	/// With unscaledTime the animation runs on real time, so a screen transition plays whatever the
	/// game's time scale.
	/// </summary>
	public void Init(Sprite[] frames, float fps, bool loop, bool unscaledTime)
	{
		this.frames = frames;
		this.fps = fps;
		this.loop = loop;
		this.unscaledTime = unscaledTime;
		time = 0;
	}

	public void setFrameOffset(float offset)
	{
		frameOffset = offset;
	}

	public void UpdateAnimation()
	{
		time += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
	}

	public void UpdateAnimation(SpriteRenderer renderer)
	{
		UpdateAnimation();
		Animate(renderer, getIndex());
	}

	public void Animate(SpriteRenderer renderer, int index)
	{
		renderer.sprite = frames[index];
	}

	public int getIndex()
	{
		int index = (int)(time * fps + frameOffset);
		if (loop)
		{
			return index % frames.Length;
		}
		return index < frames.Length ? index : frames.Length - 1;
	}

	public bool IsFinished()
	{
		return !loop && time * fps + frameOffset >= frames.Length;
	}

	public void Reset()
	{
		time = 0;
	}
}
