// Stand-in for the Unity engine: the player loop that the host drives (scenes, lifecycle, coroutines, reports).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		public static List<string> log = new List<string>();
		private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		private static Dictionary<IEnumerator, float> resumeAt = new Dictionary<IEnumerator, float>();
		private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static string pendingScene;

		public static void Register(string scene, Action build)
		{
			scenes[scene] = build;
		}

		/// <summary>A new launch: everything goes, persistent objects too.</summary>
		public static void Start(string scene)
		{
			foreach (GameObject obj in objects.ToArray())
				Destroy(obj);
			routines.Clear();
			Time.timeScale = 1;
			Time.time = 0;
			Application.quitting = false;
			Load(scene);
		}

		internal static void Request(string scene)
		{
			pendingScene = scene;
		}

		private static void Load(string scene)
		{
			foreach (GameObject obj in objects.ToArray())
				if (!obj.persistent)
					Destroy(obj);
			Time.timeSinceLevelLoad = 0;
			Report("scene: " + scene);
			scenes[scene]();
		}

		public static GameObject Prefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void Report(string line)
		{
			log.Add(line);
			Console.WriteLine(line);
		}

		public static void Frame()
		{
			// Each frame lasts a fixed sixtieth of a second scaled by timeScale, unlike Unity,
			// which measures the real time a frame took.
			Time.deltaTime = Time.timeScale / 60f;
			KeyValuePair<MonoBehaviour, IEnumerator>[] due = routines.ToArray();
			List<MonoBehaviour> live = Live();
			foreach (MonoBehaviour behaviour in live)
				Awake(behaviour);
			foreach (MonoBehaviour behaviour in live)
			{
				if (!behaviour.started && Alive(behaviour))
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			if (Time.timeScale > 0)
			{
				// FixedUpdate and the physics step run exactly once a frame here, unlike Unity,
				// which runs them as many times as the fixed timestep fits into the frame.
				foreach (MonoBehaviour behaviour in live)
					Call(behaviour, "FixedUpdate");
				Physics2D.Step();
			}
			foreach (MonoBehaviour behaviour in live)
				Call(behaviour, "Update");
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in due)
			{
				if (Time.time >= resumeAt[routine.Value])
				{
					routines.Remove(routine);
					resumeAt.Remove(routine.Value);
					// A routine whose behaviour has been disabled is dropped here, while Unity
					// keeps running the coroutines of a disabled behaviour as long as its object
					// stays active.
					if (Alive(routine.Key))
						Resume(routine.Key, routine.Value);
				}
			}
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Input.EndFrame();
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				Load(scene);
			}
		}

		public static void Send(string message, params object[] args)
		{
			foreach (MonoBehaviour behaviour in Live())
				Call(behaviour, message, args);
		}

		internal static void Send(GameObject obj, string message, object arg)
		{
			foreach (Component component in obj.components.ToArray())
				if (component is MonoBehaviour behaviour)
					Call(behaviour, message, arg);
		}

		private static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject obj in objects.ToArray())
				if (obj.activeInHierarchy)
					foreach (Component component in obj.components)
						if (component is MonoBehaviour behaviour && behaviour.enabled)
							live.Add(behaviour);
			return live;
		}

		private static bool Alive(MonoBehaviour behaviour)
		{
			return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		internal static void Awake(MonoBehaviour behaviour)
		{
			if (behaviour != null && !behaviour.awoken && objects.Contains(behaviour.gameObject) && behaviour.gameObject.activeInHierarchy)
			{
				behaviour.awoken = true;
				Call(behaviour, "Awake");
			}
		}

		private static void Call(MonoBehaviour behaviour, string name, params object[] args)
		{
			string key = behaviour.GetType().FullName + "." + name;
			if (!methods.TryGetValue(key, out MethodInfo method))
				methods[key] = method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.GetParameters().Length == args.Length && (name == "Awake" || Alive(behaviour)))
			{
				try
				{
					method.Invoke(behaviour, args);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		internal static void Resume(MonoBehaviour behaviour, IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				// Any other yield, a nested IEnumerator too, waits one frame here, where Unity
				// would first run the nested routine to its end.
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				resumeAt[routine] = Time.time + (wait != null ? wait.seconds : 0);
				routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(behaviour, routine));
			}
		}

		/// <summary>
		/// Destruction takes effect at once here: the object tests false and leaves the object list
		/// immediately, where Unity waits for the end of the frame, and children are not destroyed
		/// but count as inactive through their parent.
		/// </summary>
		internal static void Destroy(Object obj)
		{
			obj.destroyed = true;
			GameObject gameObject = obj as GameObject;
			if (gameObject != null)
			{
				objects.Remove(gameObject);
				foreach (Component component in gameObject.components)
					component.destroyed = true;
			}
			else
			{
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}

		/// <summary>Copies the object with its components' serialized fields: public ones, and the engine's own.</summary>
		internal static GameObject Clone(GameObject original)
		{
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.activeSelf = original.activeSelf;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			map[original.transform] = copy.transform;
			for (int i = 1; i < original.components.Count; i++)
			{
				Component component = (Component)Activator.CreateInstance(original.components[i].GetType());
				copy.Add(component);
				map[original.components[i]] = component;
			}
			for (int i = 0; i < original.components.Count; i++)
				CopyFields(original.components[i], copy.components[i], map);
			copy.transform.position = original.transform.position;
			foreach (Component component in copy.components.ToArray())
				Awake(component as MonoBehaviour);
			return copy;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsNotSerialized && (field.IsPublic || type.Assembly == typeof(Object).Assembly))
					{
						object value = field.GetValue(from);
						field.SetValue(to, value != null && map.ContainsKey(value) ? map[value] : value);
					}
				}
			}
		}
	}
}
