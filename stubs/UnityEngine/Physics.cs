// Stand-in for the Unity engine, written from this project's calls: plain 2D physics with box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;

		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.eulerAngles = new Vector3(0, 0, value); }
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal virtual Vector2 Size { get { return Vector2.zero; } }

		internal bool Live { get { return enabled && gameObject.activeInHierarchy && !destroyed; } }

		internal Rect Box()
		{
			Vector3 scale = transform.localScale;
			float width = Size.x * Mathf.Abs(scale.x), height = Size.y * Mathf.Abs(scale.y);
			Vector3 position = transform.position;
			return new Rect(position.x + offset.x * Mathf.Abs(scale.x) - width / 2, position.y + offset.y * Mathf.Abs(scale.y) - height / 2, width, height);
		}

		public bool OverlapPoint(Vector2 point)
		{
			Rect box = Box();
			return Live && point.x >= box.x && point.x <= box.x + box.width && point.y >= box.y && point.y <= box.y + box.height;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal override Vector2 Size { get { return size; } }
	}

	public class Collision2D
	{
	}

	public static class Physics2D
	{
		private static HashSet<long> ignored = new HashSet<long>();
		private static HashSet<long> contacts = new HashSet<long>();
		private static Dictionary<Collider2D, int> ids = new Dictionary<Collider2D, int>();

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			ignored.Add(Key(layer1, layer2));
		}

		private static long Key(int a, int b)
		{
			return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
		}

		private static int Id(Collider2D collider)
		{
			if (!ids.TryGetValue(collider, out int id))
				ids[collider] = id = ids.Count;
			return id;
		}

		/// <summary>Moves each body by its velocity, then sends the contacts that began this step.</summary>
		internal static void Step()
		{
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (GameObject obj in Engine.objects.ToArray())
			{
				if (!obj.activeInHierarchy)
					continue;
				Rigidbody2D body = obj.GetComponent<Rigidbody2D>();
				if (body != null)
					obj.transform.position += (Vector3)(body.velocity * Time.deltaTime);
				foreach (Component component in obj.components)
					if (component is Collider2D collider && collider.enabled)
						colliders.Add(collider);
			}
			HashSet<long> now = new HashSet<long>();
			foreach (Collider2D a in colliders)
			{
				if (a.GetComponent<Rigidbody2D>() == null)
					continue;
				Rect boxA = a.Box();
				foreach (Collider2D b in colliders)
				{
					Rect boxB = b.Box();
					if (a.gameObject == b.gameObject || ignored.Contains(Key(a.gameObject.layer, b.gameObject.layer))
						|| boxA.x >= boxB.x + boxB.width || boxB.x >= boxA.x + boxA.width || boxA.y >= boxB.y + boxB.height || boxB.y >= boxA.y + boxA.height)
						continue;
					long key = Key(Id(a), Id(b));
					// Only the start of a contact is sent; Unity's Stay and Exit messages have no
					// counterpart here.
					if (now.Add(key) && !contacts.Contains(key))
					{
						bool trigger = a.isTrigger || b.isTrigger;
						Engine.Send(a.gameObject, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? (object)b : new Collision2D());
						Engine.Send(b.gameObject, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? (object)a : new Collision2D());
					}
				}
			}
			contacts = now;
		}
	}
}
