/*
 * Places a collectible dove near its spawn point. Once the player comes within
 * distanceToPlayerThreshold, the dove switches to a flying state that counts it as collected and
 * makes it chase the player with damped, jittery velocity. Two frame animations drive the bird and
 * two more drive a separate shadow object, whose frame index is copied from the bird's so both
 * stay in step. The shadow is repositioned after every update, and Reset returns the bird to its
 * idle start.
 */
using UnityEngine;

public class BirdController : MonoBehaviour
{
	public enum State
	{
		Idle,
		Flying,
	}

	public PlayerController player;
	public GameObject shadowPrefab;
	public Sprite[] idleAnimSprites;
	public Sprite[] flyingAnimSprites;
	public Sprite[] idleShadowAnimSprites;
	public Sprite[] flyingShadowAnimSprites;
	public Vector3 offset;
	public int forcedFlip = 0;

	protected SpriteRenderer spriteRenderer;
	protected SpriteRenderer shadowSpriteRenderer;
	protected State currentState = State.Idle;
	protected Vector3 startPosition;
	protected GameObject shadow;
	protected AudioSource audio;

	private FrameAnimation idle = new FrameAnimation();
	private FrameAnimation flying = new FrameAnimation();
	private FrameAnimation idleShadow = new FrameAnimation();
	private FrameAnimation flyingShadow = new FrameAnimation();

	/// <summary>
	/// Collection distance in world units; while flying, the bird stops steering once it is within
	/// half of this (0.3).
	/// </summary>
	private float distanceToPlayerThreshold = 0.6f;
	private float birdRandomnessFactor = 2.4f;
	private float drag = 0.9f;
	private float followAcceleration = 0.12f;
	/// <summary>
	/// Time of the last facing change; the facing is changed at most once per birdFlipTimeDealy
	/// seconds, even when velocity keeps crossing zero.
	/// </summary>
	private float lastFlip = -1;
	private float birdFlipTimeDealy = 0.25f;

	private void Start ()
	{
		player = LevelController.getPlayer();
		idle.Init(idleAnimSprites, 12.0f, true);
		// Random frame offsets keep neighbouring birds from flapping in unison.
		idle.setFrameOffset(Random.value * 10.0f);
		flying.Init(flyingAnimSprites, 12.0f, true);
		flying.setFrameOffset(Random.value * 10.0f);
		idleShadow.Init(idleShadowAnimSprites, 12.0f, true);
		flyingShadow.Init(flyingShadowAnimSprites, 12.0f, true);
		spriteRenderer = renderer as SpriteRenderer;
		startPosition = transform.position;
		// z is overwritten with 1.8 right after this, so only the x and y of offset and of the
		// -0.03 nudge take effect.
		startPosition += new Vector3(0.0f, -0.03f, 1.25f) + offset;
		startPosition.z = 1.8f;
		transform.position = startPosition;
		// A forcedFlip of 0 means a random facing; any other value is used directly as the x
		// scale, so -1 or 1 fixes the facing.
		if (Random.value > 0.5f && forcedFlip == 0)
		{
			transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
		}
		else if (forcedFlip != 0)
		{
			transform.localScale = new Vector3(forcedFlip, 1.0f, 1.0f);
		}
		// The collider stays off until the bird is collected, and Reset turns it off again.
		collider2D.enabled = false;
		shadow = Instantiate(shadowPrefab) as GameObject;
		shadow.transform.position = transform.position + new Vector3(0.4f, 0.4f, 0.0f);
		shadowSpriteRenderer = shadow.renderer as SpriteRenderer;
		shadowSpriteRenderer.color = GameController.instance.GetShadowColor();
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/bird") as AudioClip;
		// Each bird adds itself to the level total when it starts; Reset does not touch this
		// count.
		GameController.instance.totalDoveInLevel++;
	}

	private void Update ()
	{
		// While paused (timeScale 0), both animation and steering are frozen.
		if (Time.timeScale == 0.0f)
			return;
		if (currentState == State.Idle)
		{
			idle.UpdateAnimation(spriteRenderer);
			idleShadow.Animate(shadowSpriteRenderer, idle.getIndex());
			if (Vector2.Distance(transform.position, player.transform.position) < distanceToPlayerThreshold)
			{
				currentState = State.Flying;
				collider2D.enabled = true;
				Chirp();
				LevelController.DoveCollected();
			}
		}
		else if (currentState == State.Flying)
		{
			flying.UpdateAnimation(spriteRenderer);
			flyingShadow.Animate(shadowSpriteRenderer, flying.getIndex());
			if (Vector2.Distance(transform.position, player.transform.position) >= distanceToPlayerThreshold / 2.0f)
			{
				Vector2 direction = player.transform.position - transform.position;
				if (Mathf.Abs(direction.x) > 0.3f || Mathf.Abs(rigidbody2D.velocity.x) > 0.2f)
				{
					if (Time.timeSinceLevelLoad - lastFlip > birdFlipTimeDealy)
					{
						if (rigidbody2D.velocity.x > 0.0f)
						{
							transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
						}
						else
						{
							transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
						lastFlip = Time.timeSinceLevelLoad;
					}
				}
				direction.Normalize();
				// Each axis gets up to ±1.2 of jitter (0.5 - value lies in -0.5..0.5, times 2.4),
				// which can outweigh the unit-length pull toward the player, so the path wanders.
				direction.x += (0.5f - Random.value) * birdRandomnessFactor;
				direction.y += (0.5f - Random.value) * birdRandomnessFactor;
				// Velocity loses 10% every frame before the new push is added, which bounds speed:
				// with a steady push a it settles near a / (1 - 0.9) = 10a, about 1.2 for a =
				// 0.12.
				rigidbody2D.velocity *= drag;
				// While the player is Awaking the push is reversed, so the bird moves away from
				// the player instead.
				if (player.getState() == PlayerController.PlayerState.Awaking)
				{
					rigidbody2D.velocity -= direction * followAcceleration;
				}
				else
				{
					rigidbody2D.velocity += direction * followAcceleration;
				}
			}
		}
		// The shadow copies the bird's x scale so it faces the same way.
		shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 0.25f);
		shadow.transform.localScale = transform.localScale;
	}

	private void Chirp()
	{
		audio.volume = 0.67f;
		// Pitch falls between 0.75 and 1.25; volume and pitch are set even when sfx are off.
		audio.pitch = 1.0f + (0.5f - Random.value) * 0.5f;
		if (GameController.instance.IsSfxEnabled())
		{
			audio.Play();
		}
	}

	/// <summary>
	/// Returns the bird to its start position, idle, stopped and with no collider. Unlike Start,
	/// this also sets the scale back to 1 when the random choice does not flip.
	/// </summary>
	public void Reset()
	{
		collider2D.enabled = false;
		currentState = State.Idle;
		transform.position = startPosition;
		rigidbody2D.velocity = Vector2.zero;
		if (forcedFlip != 0)
		{
			transform.localScale = new Vector3(forcedFlip, 1.0f, 1.0f);
		}
		else if (Random.value > 0.5f)
		{
			transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
		}
		else
		{
			transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
}
