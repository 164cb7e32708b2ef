/*
 * Sets the platform and the prefs file from option pairs, prints the commands, launches the game,
 * then feeds it console lines until input ends or Run returns false.
 */
using System;
using UnityEngine;

public static class Program
{
	/// <summary>Options: --windows DATA_FOLDER (the Windows player, level test mode), --prefs FILE.</summary>
	public static void Main(string[] args)
	{
		string prefs = "game.prefs";
		// A trailing option without a value is skipped.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--windows")
			{
				Application.platform = RuntimePlatform.WindowsPlayer;
				Application.dataPath = args[i + 1];
			}
			else if (args[i] == "--prefs")
			{
				prefs = args[i + 1];
			}
		}
		PlayerPrefs.Open(prefs);
		Console.WriteLine(Game.Commands);
		Game.Launch();
		string line;
		while ((line = Console.ReadLine()) != null && Game.Run(line))
		{
		}
	}
}
