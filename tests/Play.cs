using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes on a save of the test's own and drives the host's frame loop.</summary>
public static class Play
{
	public static string prefs;

	public static void Launch(string scene, string save = "", string testLevel = null)
	{
		prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, save);
		PlayerPrefs.Open(prefs);
		Application.platform = testLevel != null ? RuntimePlatform.WindowsPlayer : RuntimePlatform.Android;
		if (testLevel != null)
		{
			Application.dataPath = Path.GetDirectoryName(prefs);
			File.WriteAllText(Path.Combine(Application.dataPath, "test.xml"), testLevel);
		}
		PlayGames.signedIn = false;
		Engine.log.Clear();
		Scenes.Register();
		Engine.Start(scene);
		Game.Wait(1);
	}

	/// <summary>Pack selection, then the level as a chosen card would start it.</summary>
	public static void StartLevel(int pack, int level, string save = "")
	{
		Launch("PackSelection", save);
		GameController.instance.SetCurrentPack(pack);
		GameController.instance.SetCurrentLevel(level);
		Application.LoadLevel("Level");
		Game.Wait(2);
	}

	public static void TakeOff()
	{
		Vector3 camera = Camera.main.transform.position;
		Game.Touch(camera.x + 1, camera.y);
	}

	public static void Until(Func<bool> condition, int frames = 1500)
	{
		for (int i = 0; i < frames && !condition(); i++)
			Game.Wait(1);
		Assert.True(condition());
	}

	/// <summary>Waits for the line to be printed once more, then for one frame, so a new scene has started.</summary>
	public static void WaitFor(string line)
	{
		int count = Count(line);
		Until(() => Count(line) > count);
		Game.Wait(1);
	}

	public static int Count(string line)
	{
		return Engine.log.Count(seen => seen == line);
	}

	public static Vector3 At(string name)
	{
		return Engine.objects.Last(obj => obj.name == name && obj.activeInHierarchy).transform.position;
	}

	public static void Touch(string name)
	{
		Vector3 position = At(name);
		Game.Touch(position.x, position.y);
	}
}
