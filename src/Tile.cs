using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// One cell of a TileMap: its object, the path it travels, the tiles it opens and its shadow.
/// </summary>
public class Tile
{
	public GameObject tileObject;
	public Path path;
	public List<Tile> connection;
	public GameObject shadow;

	/// <summary>
	/// A shadow under the tile, in the pack's shadow colour, that moves with it.
	/// </summary>
	public void SetShadow(GameObject prefab)
	{
		shadow = Object.Instantiate(prefab) as GameObject;
		Utils.GetSpriteRenderer(shadow).color = GameController.instance.GetShadowColor();
		shadow.transform.position = tileObject.transform.position + new Vector3(0.04f, -0.04f, 0.25f);
		shadow.transform.parent = tileObject.transform;
	}

	public static implicit operator bool(Tile tile)
	{
		return tile != null;
	}
}
