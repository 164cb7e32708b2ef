using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The engine player's part: starts the game at "Intro" and runs frames from typed commands.
/// Points are in world units, as "look" prints them.
/// </summary>
public static class Game
{
	public const string Commands = "commands: touch X Y | hold X Y FRAMES | escape | wait FRAMES | background | look | quit";

	public static void Launch()
	{
		Scenes.Register();
		Engine.Start("Intro");
	}

	public static void Wait(int frames)
	{
		for (int i = 0; i < frames; i++)
			Engine.Frame();
	}

	/// <summary>Presses at the point, keeps the finger down for the given frames, then lifts it.</summary>
	public static void Hold(float x, float y, int frames)
	{
		Finger(x, y, true, true, false);
		for (int i = 1; i < frames; i++)
			Finger(x, y, false, true, false);
		Finger(x, y, false, false, true);
	}

	public static void Touch(float x, float y)
	{
		Hold(x, y, 1);
	}

	private static void Finger(float x, float y, bool down, bool held, bool up)
	{
		Vector2 half = Utils.GetCorner(Utils.Corner.TopRight);
		Vector3 origin = Camera.main.transform.position;
		Input.SetMouse(new Vector3(((x - origin.x) / half.x + 1) / 2 * Screen.width, ((y - origin.y) / half.y + 1) / 2 * Screen.height), down, held, up);
		Engine.Frame();
	}

	public static void Escape()
	{
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
	}

	public static void Background()
	{
		Engine.Send("OnApplicationPause", true);
	}

	/// <summary>The camera, then each active object in view (or half a unit beyond) with an enabled renderer; alike ones share a line.</summary>
	public static string Look()
	{
		Camera camera = Camera.main;
		Vector3 origin = camera.transform.position;
		Vector2 half = Utils.GetCorner(Utils.Corner.TopRight);
		float halfHeight = half.y + 0.5f, halfWidth = half.x + 0.5f;
		Dictionary<string, List<string>> seen = new Dictionary<string, List<string>>();
		foreach (GameObject obj in Engine.objects)
		{
			Renderer renderer = obj.renderer;
			Vector3 position = obj.transform.position;
			if (!obj.activeInHierarchy || renderer == null || !renderer.enabled || Math.Abs(position.x - origin.x) > halfWidth || Math.Abs(position.y - origin.y) > halfHeight)
				continue;
			SpriteRenderer sprite = renderer as SpriteRenderer;
			TextMesh text = obj.GetComponent<TextMesh>();
			string shown = text != null ? "\"" + text.text + "\"" : sprite != null && sprite.sprite != null ? sprite.sprite.name : null;
			if (shown == null)
				continue;
			if (sprite != null && (sprite.color.r < 1 || sprite.color.g < 1 || sprite.color.b < 1 || sprite.color.a < 1))
				shown += " " + sprite.color;
			string key = obj.name + " " + shown;
			if (!seen.ContainsKey(key))
				seen[key] = new List<string>();
			seen[key].Add(((Vector2)position).ToString());
		}
		return "camera " + (Vector2)origin + " background " + camera.backgroundColor + "\n" + string.Join("\n", seen.Select(entry =>
			entry.Key + " at " + string.Join(" ", entry.Value.Take(6)) + (entry.Value.Count > 6 ? " ... " + entry.Value.Count + " in all" : "")));
	}

	/// <summary>Runs one typed command; false once the game is to end.</summary>
	public static bool Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
		try
		{
			switch (words.Length > 0 ? words[0] : "")
			{
				case "touch": Touch(number(1), number(2)); break;
				case "hold": Hold(number(1), number(2), (int)number(3)); break;
				case "escape": Escape(); break;
				case "wait": Wait(words.Length > 1 ? (int)number(1) : 1); break;
				case "background": Background(); break;
				case "look": Console.WriteLine(Look()); break;
				case "quit": return false;
				case "": break;
				default: Console.WriteLine(Commands); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
			Console.WriteLine(Commands);
		}
		return !Application.quitting;
	}
}
