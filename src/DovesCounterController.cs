/*
 * Shows the number of doves collected as a row of digit sprites. The row slides down from above
 * the top-left corner when a dove is collected and slides back up after displayTime seconds.
 * SetNumber builds the digits, and Update pins them to the camera each frame and eases the slide
 * offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class DovesCounterController : MonoBehaviour
{
	public CameraController camera;
	public Sprite[] numbers;
	public GameObject figurePrefab;

	protected int dovesNumber;
	protected float displayTime = 1.0f;
	protected float displayStarted;
	protected Vector3 offset;
	protected Vector3 target;
	protected float charSize = 0.07f;
	protected float labelSize;
	protected Color textColor = new Color(77.0f / 255.0f, 83.0f / 255.0f, 59.0f / 255.0f);
	protected List<GameObject> figures = new List<GameObject>();

	private void Start()
	{
		offset = new Vector3(0.0f, 0.32f, 0.0f);
		target = new Vector3(0.0f, 0.32f, 0.0f);
		SetNumber(dovesNumber);
	}

	private void Update()
	{
		for (int i = 0; i < figures.Count; i++)
		{
			Vector3 corner = Utils.GetCorner(Utils.Corner.TopLeft);
			// Figure 0 holds the ones digit and sits rightmost, at labelSize; each higher digit
			// sits charSize further left. For 12, labelSize is 0.14, so the 2 sits at 0.14 and the
			// 1 at 0.07.
			Vector3 position = corner + camera.transform.position + new Vector3(labelSize - charSize * i, -0.08f, 0.0f) + offset;
			position.z = transform.position.z;
			figures[i].transform.position = position;
		}
		// The offset closes a quarter of the gap to target each frame, scaled by timeScale, so it
		// halts while paused. target is 0 (on screen) for displayTime after a collection and 0.32
		// up otherwise.
		offset += (target - offset) * Time.timeScale * 0.25f;
		if (Time.timeSinceLevelLoad > displayTime + displayStarted)
		{
			target = new Vector3(0.0f, 0.32f, 0.0f);
		}
		else
		{
			target = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	public void DoveCollected()
	{
		SetNumber(GameController.instance.doveCollectedInLevel);
		displayStarted = Time.timeSinceLevelLoad;
	}

	public void SetNumber(int n)
	{
		int i = 0;
		labelSize = 0.0f;
		for (int j = 0; j < figures.Count; j++) {
			figures[j].renderer.enabled = false;
		}
		// Digits come out least significant first. Figures are created only when needed and reused
		// later, and any extras stay hidden; an n of 0 shows nothing.
		while (n > 0)
		{
			int digit = n % 10;
			if (i >= figures.Count)
			{
				GameObject figure = Instantiate(figurePrefab) as GameObject;
				figures.Add(figure);
			}
			SpriteRenderer spriteRenderer = figures[i].renderer as SpriteRenderer;
			spriteRenderer.sprite = numbers[digit];
			spriteRenderer.color = textColor;
			spriteRenderer.enabled = true; 
			figures[i].transform.position = new Vector3(charSize, 0, 0) * i;
			labelSize += charSize;
			n /= 10;
			i++;
		}
	}
}
