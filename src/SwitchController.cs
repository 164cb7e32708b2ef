/*
 * Looks up its own cell once at Start. The player's first trigger entry swaps sprite and tag,
 * opens the connected tiles, and plays the gate sound if sound effects are on; Reset undoes each
 * of these steps.
 */
using UnityEngine;

/// <summary>
/// A switch tile: when the player flies through it, it fills and opens its connected tiles as a key
/// opens gates. Reset empties it and closes them again.
/// </summary>
public class SwitchController : MonoBehaviour
{
	public Sprite emptySprite;
	public Sprite filledSprite;

	protected Tile parent;
	protected AudioSource audio;

	private void Start()
	{
		// The half-cell 0.08 offset aims at this tile's centre, so getTile's floor lands in its
		// own cell rather than a neighbour.
		parent = LevelController.getActiveMap().getTile(transform.position + new Vector3(0.08f, 0.08f, 0f));
		audio = gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("sfx/gate") as AudioClip;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		// The tag is the filled flag: once it reads FilledTile, further entries do nothing until
		// Reset.
		if (tag != "Switch" || other.gameObject != LevelController.getPlayer().gameObject)
			return;
		Utils.GetSpriteRenderer(gameObject).sprite = filledSprite;
		tag = "FilledTile";
		foreach (Tile tile in parent.connection)
		{
			tile.tileObject.collider2D.enabled = false;
			if (tile.shadow)
			{
				tile.shadow.renderer.enabled = false;
			}
			// Gates open through Trigger; any other connected tile is deactivated instead.
			GateTileController gateTile = tile.tileObject.GetComponent<GateTileController>();
			if (gateTile != null)
			{
				gateTile.Trigger();
			}
			else
			{
				tile.tileObject.SetActive(false);
			}
		}
		if (GameController.instance.IsSfxEnabled())
		{
			audio.Play();
		}
	}

	public void Reset()
	{
		Utils.GetSpriteRenderer(gameObject).sprite = emptySprite;
		tag = "Switch";
		foreach (Tile tile in parent.connection)
		{
			tile.tileObject.SetActive(true);
			tile.tileObject.collider2D.enabled = true;
			if (tile.shadow)
			{
				tile.shadow.renderer.enabled = true;
			}
			GateTileController gateTile = tile.tileObject.GetComponent<GateTileController>();
			if (gateTile != null)
			{
				gateTile.Reset();
			}
		}
	}
}
