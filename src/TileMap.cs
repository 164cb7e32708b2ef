using UnityEngine;

/// <summary>
/// One layer of a level: a grid of 0.16-unit cells filled row by row from the top left. It moves the
/// tiles that have a path along it.
/// </summary>
public class TileMap : MonoBehaviour
{
	public const float tileSize = 0.16f;

	protected int width;
	protected int height;
	protected Tile[] tiles = new Tile[0];
	protected int current;
	protected float time;

	public void setSize(int width, int height)
	{
		this.width = width;
		this.height = height;
		tiles = new Tile[width * height];
		current = 0;
	}

	/// <summary>
	/// The bottom-left corner of a cell; row 0 is the top one.
	/// </summary>
	public Vector2 getCellPosition(int x, int y)
	{
		return (Vector2)transform.position + new Vector2(x * tileSize, (height - 1 - y) * tileSize);
	}

	public Vector2 getCurrentTilePosition()
	{
		return getCellPosition(current % width, current / width);
	}

	public void appendTiles(GameObject prefab, int count)
	{
		appendTiles(prefab, count, 0);
	}

	public void appendTiles(GameObject prefab, int count, int rotation)
	{
		for (int i = 0; i < count; i++, current++)
		{
			if (prefab != null)
			{
				Vector2 position = getCurrentTilePosition();
				Tile tile = new Tile();
				tile.tileObject = Instantiate(prefab) as GameObject;
				tile.tileObject.transform.position = new Vector3(position.x, position.y, prefab.transform.position.z);
				tile.tileObject.transform.eulerAngles = new Vector3(0, 0, rotation);
				tiles[current] = tile;
			}
		}
	}

	public Tile getTile(int x, int y)
	{
		if (x < 0 || y < 0 || x >= width || y >= height)
		{
			return null;
		}
		return tiles[y * width + x];
	}

	public Tile getTile(Vector2 position)
	{
		Vector2 local = position - (Vector2)transform.position;
		return getTile((int)System.Math.Floor(local.x / tileSize), height - 1 - (int)System.Math.Floor(local.y / tileSize));
	}

	public void setPositionZ(float z)
	{
		foreach (Tile tile in tiles)
		{
			if (tile)
			{
				Vector3 position = tile.tileObject.transform.position;
				tile.tileObject.transform.position = new Vector3(position.x, position.y, z);
			}
		}
	}

	/// <summary>
	/// Merges each row's runs of static solid tiles of one tag (no path, connection, script or rotation) into
	/// the first tile's collider, so that fewer colliders remain.
	/// </summary>
	public void simplify()
	{
		bool[] linked = new bool[tiles.Length];
		foreach (Tile tile in tiles)
		{
			if (tile && tile.connection != null)
			{
				foreach (Tile slave in tile.connection)
				{
					linked[System.Array.IndexOf(tiles, slave)] = true;
				}
			}
		}
		for (int i = 0; i < tiles.Length; i++)
		{
			if (!IsStatic(i, linked))
			{
				continue;
			}
			int run = 1;
			while ((i + run) % width != 0 && IsStatic(i + run, linked) && tiles[i + run].tileObject.tag == tiles[i].tileObject.tag)
			{
				tiles[i + run].tileObject.collider2D.enabled = false;
				run++;
			}
			BoxCollider2D box = tiles[i].tileObject.collider2D as BoxCollider2D;
			box.offset = new Vector2(box.offset.x + (run - 1) * tileSize / 2, box.offset.y);
			box.size = new Vector2(box.size.x + (run - 1) * tileSize, box.size.y);
			i += run - 1;
		}
	}

	private bool IsStatic(int i, bool[] linked)
	{
		Tile tile = tiles[i];
		return tile && tile.path == null && tile.connection == null && !linked[i] && tile.tileObject.transform.eulerAngles.z == 0
			&& tile.tileObject.collider2D is BoxCollider2D && !tile.tileObject.collider2D.isTrigger
			&& tile.tileObject.GetComponent<MonoBehaviour>() == null;
	}

	private void Update()
	{
		time += Time.deltaTime;
		foreach (Tile tile in tiles)
		{
			if (tile && tile.path != null && tile.path.speed != 0)
			{
				Vector2 position = tile.path.getPosition(time * tile.path.speed);
				tile.tileObject.transform.position = new Vector3(position.x, position.y, tile.tileObject.transform.position.z);
			}
		}
	}
}
