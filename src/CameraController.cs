/*
 * Drives the main camera. Each physics step, it eases toward a point just ahead of the player,
 * adds a short scripted shake offset and, in pack 2, runs a lightning effect that flashes the
 * background colour and the foreground clouds. A shake is started from outside by Shake and plays
 * its seven points over seven physics steps. SetBackground maps indices 0 to 3 to four colours
 * from light to dark, and index 2 is the resting colour that the lightning returns to.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// A one-shot shake path: currentPoint indexes points while a shake plays and is -1 when idle;
	/// position is the offset added to the camera.
	/// </summary>
	public struct ShakeMovement
	{
		public Vector3 position;
		public List<Vector3> points;
		public int currentPoint;
		public float amplitude;
	}

	public PlayerController player;

	protected ShakeMovement shake;

	public float cameraVelocity = 1.0f;
	public float cameraTargetDistance = 0.01f;
	protected Vector3 speed;

	protected float lighteningTime;
	private float lighteningDuration = 0.25f;

	protected int frameCount = 0;

	protected AudioSource audio;

	private void Start()
	{
		speed = Vector3.zero;
		shake.position = Vector3.zero;
		shake.currentPoint = -1;
		shake.amplitude = 0.02f;
		List<Vector3> points = new List<Vector3>();
		points.Add(new Vector2(2.0f, 2.0f));
		points.Add(new Vector2(-3.0f, 1.0f));
		points.Add(new Vector2(-2.0f, -2.0f));
		points.Add(new Vector2(3.0f, -3.0f));
		points.Add(new Vector2(-3.0f, 0.0f));
		points.Add(new Vector2(-1.0f, -1.0f));
		points.Add(new Vector2(2.0f, -1.0f));
		shake.points = points;
		// Random.Range with ints excludes the upper bound, so the first flash comes 3, 4 or 5
		// seconds in.
		lighteningTime = Time.timeSinceLevelLoad + Random.Range(3, 6);
		lighteningDuration = Random.Range(0.12f, 0.9f);
		frameCount = 0;
		if (GameController.instance.GetCurrentPack() == 2)
		{
			// The audio source is created only in pack 2, which is also the only pack where
			// UpdateLighteningEffect plays it.
			audio = gameObject.AddComponent<AudioSource>();
			audio.clip = Resources.Load("sfx/lightening") as AudioClip;
		}
	}

	private void FixedUpdate()
	{
		Vector3 newPosition = transform.position;
		Vector3 playerPosition = player.transform.position;
		// Unit vector along the player's rigidbody rotation; the camera aims 0.3 units ahead in
		// that direction.
		Vector3 offset = new Vector3(Mathf.Cos(Mathf.Deg2Rad * player.rigidbody2D.rotation), Mathf.Sin(Mathf.Deg2Rad * player.rigidbody2D.rotation), 0.0f);
		playerPosition += offset * 0.3f;
		Vector3 direction = playerPosition - newPosition;
		// Moving a quarter of the remaining gap each step gives exponential easing: a 1-unit gap
		// becomes 0.75, then about 0.56, and so on.
		speed = direction / 4.0f;
		newPosition += speed;
		// z is reset after the move, so the camera stays at z = -10.
		newPosition.z = -10.0f;
		UpdateShakeMovement();
		transform.position = newPosition + shake.position;
		UpdateLighteningEffect();
	}

	protected void UpdateLighteningEffect()
	{
		if (GameController.instance.GetCurrentPack() == 2)
		{
			// Inside the flash window a new random shade is picked only on even frames, so each
			// shade holds for two physics steps; a roll of 0, the lightest shade, also plays the
			// lightning sound when sfx are on.
			if (Time.timeSinceLevelLoad > lighteningTime && Time.timeSinceLevelLoad < lighteningTime + lighteningDuration && (frameCount & 1) == 0)
			{
				int rand = Random.Range(0, 4);
				if (rand == 0 && GameController.instance.IsSfxEnabled())
				{
					audio.Play();
				}
				SetBackground(rand);
				GameObject[] clouds = GameObject.FindGameObjectsWithTag("ForegroundCloud");
				foreach (GameObject cloud in clouds)
				{
					CloudColorChanger ccc = cloud.GetComponent<CloudColorChanger>();
					if (ccc != null)
					{
						ccc.SetColor(rand);
					}
				}
			}
			else if (Time.timeSinceLevelLoad >= lighteningTime + lighteningDuration)
			{
				lighteningTime = Time.timeSinceLevelLoad + Random.Range(3, 6);
				lighteningDuration = Random.Range(0.12f, 0.9f);
				SetBackground(2);
				GameObject[] clouds = GameObject.FindGameObjectsWithTag("ForegroundCloud");
				foreach (GameObject cloud in clouds)
				{
					CloudColorChanger ccc = cloud.GetComponent<CloudColorChanger>();
					if (ccc != null)
					{
						ccc.SetColor(2);
					}
				}
			}
		}
		frameCount++;
	}

	protected void UpdateShakeMovement()
	{
		if (shake.currentPoint >= 0)
		{
			// Each step uses the next point scaled by amplitude, so (2, 2) becomes (0.04, 0.04);
			// the shake ends after the seventh point.
			shake.position = shake.points[shake.currentPoint] * shake.amplitude;
			shake.currentPoint++;
			if (shake.currentPoint >= shake.points.Count)
				shake.currentPoint = -1;
		}
		else
		{
			shake.position = Vector3.zero;
		}
	}

	public void Shake()
	{
		// A shake already under way is not restarted.
		if (shake.currentPoint < 0)
		{
			shake.currentPoint = 0;
		}
	}

	public void Reset()
	{
		// Snaps straight to the player with no easing, keeping z at -10.
		Vector3 position = player.transform.position;
		position.z = -10.0f;
		transform.position = position;
	}

	public void SetBackground(int bg)
	{
		if (bg == 0)
		{
			camera.backgroundColor = new Color(196.0f / 255.0f, 207.0f / 255.0f, 161.0f / 255.0f);
		}
		else if (bg == 1)
		{
			camera.backgroundColor = new Color(139.0f / 255.0f, 149.0f / 255.0f, 109.0f / 255.0f);
		}
		else if (bg == 2)
		{
			camera.backgroundColor = new Color(77.0f / 255.0f, 83.0f / 255.0f, 59.0f / 255.0f);
		}
		else if (bg == 3)
		{
			camera.backgroundColor = new Color(31.0f / 255.0f, 31.0f / 255.0f, 31.0f / 255.0f);
		}
	}
	
}
