using System.Collections;
using UnityEngine;

/// <summary>
/// The player waits at its start until the first touch, then flies forward along its rotation; a touch
/// held on the left or right half of the screen turns it. A solid tile wakes it and the level restarts;
/// the finish tile ends the level.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public enum PlayerState
	{
		None,
		Flying,
		Awaking,
	}

	public LevelController level;
	public PauseController pause;
	public float speed = 0.6f;
	public float turnSpeed = 200.0f;
	public float awakingTime = 0.8f;

	protected PlayerState state = PlayerState.None;
	protected Vector2 startPosition;
	protected int startAngle;

	public PlayerState getState()
	{
		return state;
	}

	public void setStartPosition(Vector2 position)
	{
		startPosition = position;
		Reset();
	}

	public void SetStartAngle(int angle)
	{
		startAngle = angle;
		Reset();
	}

	private void Update()
	{
		if (Time.timeScale == 0.0f || state == PlayerState.Awaking)
			return;
		// A finger on the pause cog neither starts nor steers the flight.
		bool touching = Input.GetMouseButton(0) && !pause.isFingerOnCog();
		if (state == PlayerState.None)
		{
			if (!touching)
				return;
			state = PlayerState.Flying;
		}
		else if (touching)
		{
			float turn = Input.mousePosition.x < Screen.width / 2 ? turnSpeed : -turnSpeed;
			rigidbody2D.rotation += turn * Time.deltaTime;
		}
		float angle = rigidbody2D.rotation * Mathf.Deg2Rad;
		rigidbody2D.velocity = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * speed;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (state == PlayerState.Flying)
		{
			state = PlayerState.Awaking;
			rigidbody2D.velocity = Vector2.zero;
			level.StartAwakingSequence();
			StartCoroutine(RestartAfterAwaking());
		}
	}

	private IEnumerator RestartAfterAwaking()
	{
		yield return new WaitForSeconds(awakingTime);
		level.Restart();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (state == PlayerState.Flying && other.tag == "Finish")
		{
			rigidbody2D.velocity = Vector2.zero;
			enabled = false;
			level.Finish();
		}
	}

	public void Reset()
	{
		state = PlayerState.None;
		transform.position = new Vector3(startPosition.x, startPosition.y, transform.position.z);
		rigidbody2D.rotation = startAngle;
		rigidbody2D.velocity = Vector2.zero;
	}
}
