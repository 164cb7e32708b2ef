using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A closed line through tile cells, written "x,y;x,y;..." in the level, that a tile travels at speed
	/// units a second.
	/// </summary>
	public class Path
	{
		public float speed = 0.32f;

		protected List<Vector2> points = new List<Vector2>();

		public void processPoints(TileMap map, string pts)
		{
			foreach (string point in pts.Split(';'))
			{
				string[] xy = point.Split(',');
				points.Add(map.getCellPosition(int.Parse(xy[0]), int.Parse(xy[1])));
			}
		}

		/// <summary>
		/// t is the distance travelled; past the last point the line runs back to the first, so two
		/// points make a to and fro.
		/// </summary>
		public Vector2 getPosition(float t)
		{
			float length = 0;
			for (int i = 0; i < points.Count; i++)
			{
				length += Vector2.Distance(points[i], points[(i + 1) % points.Count]);
			}
			t = length > 0 ? (t % length + length) % length : 0;
			for (int i = 0; i < points.Count; i++)
			{
				Vector2 from = points[i];
				Vector2 to = points[(i + 1) % points.Count];
				float distance = Vector2.Distance(from, to);
				if (t < distance)
				{
					return from + (to - from) * (t / distance);
				}
				t -= distance;
			}
			return points[0];
		}
	}
}
