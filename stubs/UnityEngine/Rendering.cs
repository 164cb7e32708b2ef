// Stand-in for the Unity engine, written from this project's calls: sprites, renderers, text, camera and screen.
namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width, height;
		public FilterMode filterMode;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum FilterMode
	{
		Point
	}

	public class Sprite : Object
	{
		private Rect rect;
		private float pixelsPerUnit;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			// The pivot is ignored here.
			return new Sprite { name = texture.name, rect = rect, pixelsPerUnit = pixelsPerUnit };
		}

		public Bounds bounds { get { return new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit) }; } }
	}

	public class Renderer : Behaviour
	{
		/// <summary>Text is taken as 0.06 units a character; a sprite as its size.</summary>
		public Bounds bounds
		{
			get
			{
				SpriteRenderer spriteRenderer = this as SpriteRenderer;
				TextMesh text = GetComponent<TextMesh>();
				if (spriteRenderer != null && spriteRenderer.sprite != null)
					return spriteRenderer.sprite.bounds;
				// Unlike Unity's, these bounds carry only a size, with no centre, and ignore the
				// transform's position and scale.
				return new Bounds { size = new Vector3(text != null ? text.text.Length * 0.06f : 0, 0.1f) };
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 0.8f;
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (obj.camera)
						return obj.camera;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3(transform.position.x + (point.x / Screen.width * 2 - 1) * halfWidth, transform.position.y + (point.y / Screen.height * 2 - 1) * halfHeight, point.z);
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}
}
