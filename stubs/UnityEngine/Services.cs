// Stand-in for the Unity engine, written from this project's calls: application, resources, sound, saved
// preferences, input, time and the debug log. What the player would hear or see off the screen is reported.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android,
		WindowsPlayer
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string dataPath = ".";
		public static int targetFrameRate;
		public static bool quitting;

		public static void LoadLevel(string scene)
		{
			Engine.Request(scene);
		}

		public static void Quit()
		{
			// The call is only reported and flagged, and the player keeps running, unlike Unity's
			// Quit.
			Engine.Report("quit");
			quitting = true;
		}

		public static void OpenURL(string url)
		{
			Engine.Report("url: " + url);
		}

		public static void CaptureScreenshot(string file)
		{
			// No file is written here, unlike Unity, which saves the screenshot.
			Engine.Report("screenshot: " + file);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
	}

	/// <summary>Reads src/Resources as copied beside the program: text and XML, blank clips, PNG images.</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
			{
				Object asset = null;
				switch (Path.GetExtension(file))
				{
					case ".xml":
					case ".txt":
						asset = new TextAsset { text = File.ReadAllText(file) };
						break;
					case ".wav":
						asset = new AudioClip();
						break;
					case ".png":
						byte[] png = File.ReadAllBytes(file);
						// Only the image's size is kept; no pixels are loaded.
						asset = new Texture2D(png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
						break;
				}
				if (type.IsInstanceOfType(asset))
				{
					asset.name = path;
					return asset;
				}
			}
			return null;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pitch = 1;
		private bool playing;

		/// <summary>The clips are blank, so only a looping one goes on playing.</summary>
		public bool isPlaying { get { return playing && loop; } }

		public void Play()
		{
			playing = true;
			Engine.Report("sound: " + (clip != null ? clip.name : "none"));
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public class Animator : Behaviour
	{
		public static int StringToHash(string name)
		{
			// string.GetHashCode on .NET can differ from one run to the next, unlike Unity's
			// stable hashes.
			return name.GetHashCode();
		}

		public void Rebind()
		{
		}

		public void Play(int state)
		{
			Engine.Report("animation: " + gameObject.name);
		}
	}

	/// <summary>Keeps its keys in a file, one "key=value" a line.</summary>
	public static class PlayerPrefs
	{
		private static string file;
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		public static void Open(string path)
		{
			file = path;
			values.Clear();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
					values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
		}

		public static string GetString(string key)
		{
			return values.TryGetValue(key, out string value) ? value : "";
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value.ToString();
		}

		public static void Save()
		{
			if (file != null)
				File.WriteAllLines(file, new List<string>(values.Keys).ConvertAll(key => key + "=" + values[key]));
		}
	}

	/// <summary>Reads file:// addresses at once.</summary>
	public class WWW
	{
		public string text;
		public bool isDone = true;

		public WWW(string url)
		{
			// Only local files can be read, and at once, while Unity's WWW downloads in the
			// background.
			text = File.ReadAllText(new Uri(url).LocalPath);
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		private static bool down, held, up;
		private static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		/// <summary>The host's finger for the next frame, in pixels.</summary>
		public static void SetMouse(Vector3 position, bool pressed, bool holding, bool released)
		{
			mousePosition = position;
			down = pressed;
			held = holding;
			up = released;
		}

		public static void PressKey(KeyCode key)
		{
			keys.Add(key);
		}

		internal static void EndFrame()
		{
			down = up = false;
			keys.Clear();
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get { return 1 / 60f; } }
		public static float timeSinceLevelLoad { get; internal set; }
		internal static float time;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// A null message throws here, where Unity logs the word Null.
			Engine.Report(message.ToString());
		}
	}
}
