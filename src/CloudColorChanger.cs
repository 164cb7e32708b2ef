/*
 * Swaps a cloud's sprite to frames[n], doing nothing when frames is empty.
 */
using UnityEngine;

public class CloudColorChanger : MonoBehaviour
{
	public Sprite[] frames;

	public void SetColor(int n)
	{
		if (frames.Length > 0)
			Utils.GetSpriteRenderer(gameObject).sprite = frames[n];
	}
}
