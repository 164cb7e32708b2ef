/*
 * Keeps game-wide state in a single object that survives scene loads: the selected pack and level,
 * the current run's dove counters, the audio preferences and the platform string. Saved progress
 * lives in PlayerPrefs under keys built from pack and level numbers. These keys hold per-level
 * best dove counts, finished-pack flags, manual unlocks and the last level played. NextLevel saves
 * a finished level, rolls the level counters into the run totals, flags the end screen after a
 * pack's last level and reports dove-count achievements. Reset clears the run before the next
 * pack, and fixed tables give each pack's level resource names and dove counts.
 */
using UnityEngine;
using System.Xml;

public class GameController : MonoBehaviour 
{
	/// <summary>
	/// Set by the first instance to wake; later copies destroy themselves, so other classes reach
	/// the shared state through this field.
	/// </summary>
	public static GameController instance;
	
	private string platform;
	public bool debugScreenshots = false;

	public enum BackgroundMusic
	{
		None,
		TitleScreen,
		BackgroundMusic1,
		BackgroundMusic2,
		BackgroundMusic3,
	}
	
	/// <summary>
	/// Pack index from 0 to 2; the per-pack tables are indexed with it.
	/// </summary>
	private int currentPack = 0;
	private int currentLevel = 0;
	private AudioSource music;
	/// <summary>
	/// -1 means no pack is waiting to be unlocked; UnlockNextPack sets the next pack after
	/// finishing one.
	/// </summary>
	private int packToUnlock = -1;
	
	// The amount of doves captured for a pack.
	public int totalDoveCollected;
	
	// Counts the number of doves captured in the current level.
	public int doveCollectedInLevel;
	
	// The total number of doves that can be captured in the game.
	public int totalDoveInGame;
	
	// Total number of doves that can be captured in a level.
	public int totalDoveInLevel;
	
	/// <summary>
	/// NextLevel logs this count and then sets it back to 0.
	/// </summary>
	public int levelAttempts = 0;
	
	// Indicates when the end screen should be launched
	public bool shouldStartEndScreen = false;
	
	// Indicates that we should launch the level test mode.
	// We won't save information about the doves collected.
	public string externalLevel;
	
	// Names of level in each pack
	private string[] levelNamesPack1 = {"levels/pack1/level_1_1", "levels/pack1/level_1_2", "levels/pack1/level_1_3", "levels/pack1/level_1_4", "levels/pack1/level_1_5", "levels/pack1/level_1_6", "levels/pack1/level_1_7", "levels/pack1/level_1_8", "levels/pack1/level_1_9", "levels/pack1/level_1_10"};
	private string[] levelNamesPack2 = {"levels/pack2/level_2_1", "levels/pack2/level_2_2", "levels/pack2/level_2_3", "levels/pack2/level_2_4", "levels/pack2/level_2_5", "levels/pack2/level_2_6", "levels/pack2/level_2_7", "levels/pack2/level_2_8", "levels/pack2/level_2_9", "levels/pack2/level_2_10"};
	private string[] levelNamesPack3 = {"levels/pack3/level_3_1", "levels/pack3/level_3_2", "levels/pack3/level_3_3", "levels/pack3/level_3_4", "levels/pack3/level_3_5", "levels/pack3/level_3_6", "levels/pack3/level_3_7", "levels/pack3/level_3_8", "levels/pack3/level_3_9", "levels/pack3/level_3_10"};
	
	// Doves count per pack
	private int[] doveCountInPack = { 88, 69, 85 };
	
	// Doves count per level (10 per pack)
	private int[] doveCountInLevelPack1 = { 8, 8, 4, 11, 5, 8, 9, 7, 10, 18 };
	/// <summary>
	/// Each per-level table sums to its pack's entry in doveCountInPack, 88, 69 and 85, which add
	/// up to the 242 needed for the all-doves achievement.
	/// </summary>
	private int[] doveCountInLevelPack2 = { 8, 1, 6, 1, 10, 7, 8, 13, 8, 7 };
	private int[] doveCountInLevelPack3 = { 15, 14, 6, 9, 10, 9, 2, 7, 6, 7 };
		
	// Preferences
	private bool musicEnabled = true;
	/// <summary>
	/// Both flags default to true; LoadPreferences overrides each one only when its stored string
	/// is exactly true or false.
	/// </summary>
	private bool sfxEnabled = true;
	
	private void Awake()
	{
		// The first instance initialises itself and is kept across scene loads; any later copy is
		// destroyed.
		if (!instance)
		{
			// Init runs before instance is set, so code in it cannot reach this object through
			// GameController.instance.
			Init();
			
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private void Init()
	{
		LoadPreferences();
		
		// Starting the music system
		music = gameObject.AddComponent<AudioSource>();
		// The music source sits on this persistent object, so it outlives scene loads; here it is
		// configured but not started.
		music.clip = Resources.Load("music/background") as AudioClip;
		music.loop = true;
		music.volume = 0.25f;

		// Setting frame rate to 60 fps
		Application.targetFrameRate = 60;

		// Platform checks across the classes compare against this value, with dedicated branches
		// for ios, android and amazon.
		platform = "android";
		
		// Log in to Google play 
		Utils.GooglePlayServicesSignIn();
		
		if (GameCenterSingleton.Instance != null)
		{
		}
	}
	
	private void LoadPreferences()
	{
		// A missing or unexpected value matches neither branch, so the field keeps its default.
		if (PlayerPrefs.GetString("musicEnabled") == "true")
		{
			musicEnabled = true;
		}
		else if (PlayerPrefs.GetString("musicEnabled") == "false")
		{
			musicEnabled = false;
		}
		
		if (PlayerPrefs.GetString("sfxEnabled") == "true")
		{
			sfxEnabled = true;
		}
		else if (PlayerPrefs.GetString("sfxEnabled") == "false")
		{
			sfxEnabled = false;
		}
	}
	
	
	/// <summary>
	/// Swaps the clip and volume for the track and plays it only when music is enabled, while None
	/// stops playback. With music disabled the clip is still swapped, so a later EnableMusic(true)
	/// plays the last requested track.
	/// </summary>
	public void PlayBackgroundMusic(BackgroundMusic track)
	{
		if (track == BackgroundMusic.None)
		{
			music.Stop ();
			return;		
		}
		
		switch (track)
		{
			case BackgroundMusic.TitleScreen:
				music.volume = 1.0f;
				music.clip = Resources.Load("music/bg_00") as AudioClip;
				break;
			case BackgroundMusic.BackgroundMusic1:
				music.volume = 0.25f;
				music.clip = Resources.Load("music/background") as AudioClip;
				break;
			case BackgroundMusic.BackgroundMusic2:
				music.volume = 0.15f;
				music.clip = Resources.Load("music/background2") as AudioClip;
				break;
			case BackgroundMusic.BackgroundMusic3:
				music.volume = 0.15f;
				music.clip = Resources.Load("music/background3") as AudioClip;
				break;
		}
	
		if (musicEnabled)
		{
			music.Play();
		}
	}
	
	public void Restart()
	{
	}
	
	/// <summary>
	/// Saves the finished level's dove count as a best, then adds the level counters to the run
	/// totals and zeroes them. After the last level (index 9 of 10) it sets shouldStartEndScreen
	/// instead of advancing currentLevel. The achievement checks use this run's total for the
	/// current pack plus the saved totals of the other two packs.
	/// </summary>
	public void NextLevel()
	{
		string[] levelNames = GetLevelNames (currentPack);
		
		// Logging and saving must come before the counters are cleared below, since both read
		// doveCollectedInLevel.
		Utils.LogLevelFinished(this.getCurrentLevelName (), levelAttempts, doveCollectedInLevel);
		SetDoveCollectedInLevel (getCurrentLevel (), GetCurrentPack (), doveCollectedInLevel);
		levelAttempts = 0;
		if (currentLevel < levelNames.Length - 1)
		{
			currentLevel++;
			totalDoveCollected += doveCollectedInLevel;
			totalDoveInGame += totalDoveInLevel;
			doveCollectedInLevel = 0 ;
			totalDoveInLevel = 0;
		}
		else
		{
			shouldStartEndScreen = true;
			totalDoveCollected += doveCollectedInLevel;
			totalDoveInGame += totalDoveInLevel;
			doveCollectedInLevel = 0;
			totalDoveInLevel = 0;
		}
		
		// Example: in pack 1, with 15 doves this run, 60 saved in pack 0 and 30 in pack 2, the
		// total is 105, which passes the 20 and 100 thresholds.
		int totalDoveCollectedLocal = 0;
		if (currentPack == 0)
		{
			totalDoveCollectedLocal = totalDoveCollected;
			totalDoveCollectedLocal += GetDoveCollectedInPack (1);
			totalDoveCollectedLocal += GetDoveCollectedInPack (2);
		}
		else if (currentPack == 1)
		{
			totalDoveCollectedLocal = totalDoveCollected;
			totalDoveCollectedLocal += GetDoveCollectedInPack (0);
			totalDoveCollectedLocal += GetDoveCollectedInPack (2);
		}
		else if (currentPack == 2)
		{
			totalDoveCollectedLocal = totalDoveCollected;
			totalDoveCollectedLocal += GetDoveCollectedInPack (0);
			totalDoveCollectedLocal += GetDoveCollectedInPack (1);
		}
		
		if (totalDoveCollectedLocal >= 20)
		{
			if (platform == "ios")
			{
				Utils.ReportAchievement("20doves");
			}
			else if (platform == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_20_DOVES");
			}
		}
		
		if (totalDoveCollectedLocal >= 100)
		{
			if (platform == "ios")
			{
				Utils.ReportAchievement("100doves");
			}
			else if (platform == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_100_DOVES");
			}
		}
		
		// The threshold is the sum of the per-pack table, 242.
		if (totalDoveCollectedLocal >= (doveCountInPack[0] + doveCountInPack[1] + doveCountInPack[2]))
		{
			if (platform == "ios")
			{
				Utils.ReportAchievement("238doves");
			}
			else if (platform == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ALL_DOVES");
			}
		}
	}
	
	/// <summary>
	/// Uses the same thresholds as NextLevel, but only on saved totals, and reports each finished
	/// pack's achievement.
	/// </summary>
	public void CheckAchievements()
	{
		int totalDoveCollectedLocal = GetDoveCollectedInPack (0);
		totalDoveCollectedLocal += GetDoveCollectedInPack (1);
		totalDoveCollectedLocal += GetDoveCollectedInPack (2);
		
		if (totalDoveCollectedLocal >= 20)
		{
			if (platform == "ios")
			{
				Utils.ReportAchievement("20doves");
			}
			else if (platform == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_20_DOVES");
			}
		}
		
		if (totalDoveCollectedLocal >= 100)
		{
			if (platform == "ios")
			{
				Utils.ReportAchievement("100doves");
			}
			else if (platform == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_100_DOVES");
			}
		}
		
		if (totalDoveCollectedLocal >= (doveCountInPack[0] + doveCountInPack[1] + doveCountInPack[2]))
		{
			if (platform == "ios")
			{
				Utils.ReportAchievement("238doves");
			}
			else if (platform == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_ALL_DOVES");
			}
		}
		
		if (IsPackFinished(0))
		{
			if (GameController.instance.getPlatform() == "ios")
			{
				Utils.ReportAchievement("firstPack");
			}
			else if (GameController.instance.getPlatform() == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_FIRST_PACK");
			}
		}
		if (IsPackFinished(1))
		{
			if (GameController.instance.getPlatform() == "ios")
			{
				Utils.ReportAchievement("secondPack");
			}
			else if (GameController.instance.getPlatform() == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_SECOND_PACK");
			}
		}
		if (IsPackFinished(2))
		{
			if (GameController.instance.getPlatform() == "ios")
			{
				Utils.ReportAchievement("thirdPack");
			}
			else if (GameController.instance.getPlatform() == "android")
			{
				Utils.ReportAchievement("ANDROID_ACHIEVEMENT_THIRD_PACK");
			}
		}
	}
	
	public void SetCurrentLevel (int n)
	{
		currentLevel = n;
	}
	
	/// <summary>
	/// A pack outside 0 to 2 gets null.
	/// </summary>
	private string[] GetLevelNames(int pack)
	{
		switch (pack)
		{
			case 0:
				return levelNamesPack1;
			case 1:
				return levelNamesPack2;
			case 2:
				return levelNamesPack3;
		}
		
		return null;
	}
	
	public string getCurrentLevelName ()
	{
		string[] levelNames = GetLevelNames (currentPack);
		return levelNames [currentLevel];
	}
	
	public int getCurrentLevel()
	{
		return currentLevel;
	}
	
	/// <summary>
	/// Clears only the run state; saved PlayerPrefs progress, the current pack and the preferences
	/// are left as they are.
	/// </summary>
	public void Reset()
	{
		currentLevel = 0;
		totalDoveCollected = 0;
		doveCollectedInLevel = 0;
		
		totalDoveInGame = 0;
		totalDoveInLevel = 0;
	}
	
	public bool IsMusicEnabled()
	{
		return musicEnabled;
	}
	
	/// <summary>
	/// Applies the setting at once and persists it as the string true or false, the form
	/// LoadPreferences reads back; enabling plays whatever clip is loaded.
	/// </summary>
	public void EnableMusic(bool musicEnabled)
	{
		this.musicEnabled = musicEnabled;
		if (!musicEnabled)
		{
			music.Stop();
		}
		else
		{
			music.Play ();
		}
		
		PlayerPrefs.SetString("musicEnabled", musicEnabled ? "true" : "false");
		PlayerPrefs.Save ();
	}
	
	public bool IsSfxEnabled()
	{
		return sfxEnabled;
	}
	
	/// <summary>
	/// Only stores and persists the flag; nothing is stopped or started here.
	/// </summary>
	public void EnableSfx(bool sfxEnabled)
	{
		this.sfxEnabled = sfxEnabled;
		
		PlayerPrefs.SetString("sfxEnabled", sfxEnabled ? "true" : "false");
		PlayerPrefs.Save ();
	}
	
	public string getPlatform()
	{
		return platform;	
	}
	
	public void SetCurrentPack (int n)
	{
		currentPack = n;
	}
	
	public int GetCurrentPack()
	{
		return currentPack;
	}
	
	public void SetPackToUnlock (int pack)
	{
		packToUnlock = pack;
	}
	
	public int GetPackToUnlock()
	{
		return packToUnlock;
	}
	
	/// <summary>
	/// Marks the current pack finished once and queues the next pack; finishing pack 2 queues -1.
	/// Example: finishing pack 1 for the first time sets packFinished1 and packToUnlock to 2.
	/// </summary>
	public void UnlockNextPack()
	{
		// Pack is alreay unlocked 
		if (IsPackFinished(currentPack))
		{
			return;
		}
			
		PlayerPrefs.SetString("packFinished" + currentPack, "true");
		PlayerPrefs.Save ();
		
		packToUnlock = currentPack + 1;
		if (packToUnlock > 2)
		{
			packToUnlock = -1;
		}
	}
	
	public bool IsPackFinished(int pack)
	{
		return PlayerPrefs.GetString("packFinished" + pack) == "true";
	}
	
	/// <summary>
	/// Writes only when the new count beats the value GetDoveCollectedInPack returns, and it writes
	/// the legacy per-pack key, which that method uses as a floor.
	/// </summary>
	public void SetDoveCollectedInPack(int pack, int doves)
	{
		if (GetDoveCollectedInPack(pack) < doves)
		{
			PlayerPrefs.SetInt("doveCollectedInPack" + pack, doves);
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Checks in order: a level past the pack's end is locked, and a manual unlock, a finished pack
	/// or a level below the last one played opens it. With nothing stored, GetLastLevelPlayedInPack
	/// gives -1, so no level passes the last check.
	/// </summary>
	public bool IsLevelUnlocked(int level, int pack)
	{
		// Level doesn't exist in this pack
		if (level >= GetLevelNames(pack).Length)
		{
			return false;
		}
		
		// The level was manually unlocked
		else if (PlayerPrefs.GetInt ("levelUnlocked_" + pack + "_" + level) == 1)
		{
			return true;
		}
		
		// The pack is finished, of course, the level is unlocked
		else if (IsPackFinished (pack))
		{
			return true;
		}
		
		// The player already reached at that level
		else if (level < GetLastLevelPlayedInPack (pack))
		{
			return true;
		}
		
		// The level is locked
		else
		{
			return false;
		}
	}
	
	public void UnlockLevel(int level, int pack)
	{
		PlayerPrefs.SetInt ("levelUnlocked_" + pack + "_" + level, 1);
		PlayerPrefs.Save ();
	}
	
	public void SetDoveCollectedInLevel(int level, int pack, int doves)
	{
		// A level is written the first time, even with 0 doves, and later only when the count
		// improves; IsDoveCountSavedInLevel tells these cases apart through a default of -1.
		if (!IsDoveCountSavedInLevel (level, pack) || GetDoveCollectedInLevel (level, pack) < doves)
		{
			PlayerPrefs.SetInt("doveCollectedInLevel_" + pack + "_" + level, doves);
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// An unsaved level reads as 0.
	/// </summary>
	public int GetDoveCollectedInLevel (int level, int pack)
	{
		return PlayerPrefs.GetInt ("doveCollectedInLevel_" + pack + "_" + level);
	}
	
	public bool IsDoveCountSavedInLevel (int level, int pack)
	{
		return PlayerPrefs.GetInt("doveCollectedInLevel_" + pack + "_" + level, -1) >= 0;
	}
	
	/// <summary>
	/// Sums the per-level best counts and returns that sum or the legacy per-pack value, whichever
	/// is larger. Example: levels saved at 8, 5 and 0 give 13, and with a legacy value of 20 the
	/// result is 20.
	/// </summary>
	public int GetDoveCollectedInPack(int pack)
	{
		int totalDoves = 0;
		for (int i = 0; i < GetLevelNames(pack).Length; i++)
		{
			totalDoves += GetDoveCollectedInLevel(i, pack);
		}
		
		int legacyDovesCount = GetDoveCollectedInPackLegacy(pack);
		
		if (totalDoves < legacyDovesCount)
		{
			return legacyDovesCount;
		}
		else
		{
			return totalDoves;
		}
	}
	
	// DEPRECATED
	public int GetDoveCollectedInPackLegacy(int pack)
	{
		return PlayerPrefs.GetInt("doveCollectedInPack" + pack);
	}
	
	/// <summary>
	/// Indexes the fixed table directly, so pack must be 0 to 2.
	/// </summary>
	public int GetTotalDoveCountInPack(int pack)
	{
		return doveCountInPack[pack];
	}
	
	public int GetLastLevelPlayedInPack(int pack)
	{
		// Gives -1 when nothing is stored for the pack.
		return PlayerPrefs.GetInt ("lastLevelPlayedInPack" + pack, -1);
	}
	
	public void SetLastLevelPlayedInPack(int pack, int level)
	{
		PlayerPrefs.SetInt ("lastLevelPlayedInPack" + pack, level);
		PlayerPrefs.Save ();
	}
	
	public int GetSavedDoveCollectedInPack(int pack)
	{
		return PlayerPrefs.GetInt("savedDoveCollectedInPack" + pack);
	}
	
	/// <summary>
	/// Uses its own key, separate from the best counts that GetDoveCollectedInPack reads.
	/// </summary>
	public void SaveDoveCurrentlyCollectedInPack(int pack, int doves)
	{
		PlayerPrefs.SetInt("savedDoveCollectedInPack" + pack, doves);
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// A pack outside 0 to 2 gives 0, and a level outside 0 to 9 throws.
	/// </summary>
	public int GetDoveCountInLevel(int level, int pack)
	{
		switch (pack)
		{
			case 0:
				return doveCountInLevelPack1[level];
			case 1:
				return doveCountInLevelPack2[level];
			case 2:
				return doveCountInLevelPack3[level];
		}
		
		return 0;
	}
	
	/// <summary>
	/// Each pack gets a fixed RGB shadow tint written in 0 to 255 units; any pack other than 0 or 1
	/// uses the darkest.
	/// </summary>
	public Color GetShadowColor()
	{
		if (currentPack == 0)
		{
			return new Color (139f / 255f, 149f / 255f, 109f / 255f); 
		}
		else if (currentPack == 1)
		{
			return new Color (77f / 255f, 83f / 255f, 59f / 255f); 
		}
		else
		{
			return new Color (31f / 255f, 31f / 255f, 31f / 255f);
		}
	}
	
	/// <summary>
	/// The screenshot is named after the current level's resource name.
	/// </summary>
	public void LevelScreenshots()
	{
		Application.CaptureScreenshot ("/Users/pelbevia/Desktop/Levels/" + getCurrentLevelName() + ".png");
	}
	
	/// <summary>
	/// Logs the bird count read from each pack 1 level file and their sum, which can be checked
	/// against doveCountInLevelPack1.
	/// </summary>
	public void DovesCountDebug()
	{
		int totalCount = 0;
		
		foreach (string str in levelNamesPack1)
		{
			int count =  GetDovesCountForLevel (str);
			Debug.Log ("level = " + count);
			totalCount += count;
		}
		
		Debug.Log ("Doves count = " + totalCount);
	}
	
	/// <summary>
	/// Loads the level resource as XML, takes the first level element and adds the bird counts of
	/// every active child whose first node is text. A file without a level element gives 0.
	/// </summary>
	private int GetDovesCountForLevel(string levelName)
	{
		int count = 0;
		XmlDocument doc = new XmlDocument();

		TextAsset level=(TextAsset)Resources.Load(levelName, typeof(TextAsset));
		doc.LoadXml(level.text);
		
		
		XmlNodeList levelNodes = doc.GetElementsByTagName("level");
		XmlNode levelNode = null;
		if (levelNodes.Count > 0)
		{
			levelNode = levelNodes.Item(0);
		}

		if (levelNode != null)
		{
			int w = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem ("w").Value);
			int h = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem ("h").Value);

			foreach (XmlNode child in levelNode.ChildNodes)
			{
				if (child.Name == "active" && child.FirstChild.NodeType == XmlNodeType.Text)
				{
					count += DoveCountForLayer (child.InnerText);
				}
			}
		}
		
		return count;
	}

	
	/// <summary>
	/// Parses a comma-separated list of entries, each a name optionally followed by a colon and a
	/// quantity. Entries whose name contains bird add their quantity, or 1 without one. Example:
	/// bird:3,rock,bird gives 3 + 1 = 4.
	/// </summary>
	private int DoveCountForLayer(string value)
	{
		int count = 0;

		for (int i=0; i<value.Length; i++)
		{
			string objectValue = "";
			string quantity = "";
			// The inner loops stop on a separator, and the for loop's increment steps past the
			// comma.
			while (i < value.Length && value[i] != ':' && value[i] != ',')
			{
				objectValue += value[i];
				i++;
			}
			
			if (i >= value.Length || value[i] == ',')
			{
				if (objectValue.Contains("bird"))
				{
					count ++;
				}
			}
			else
			{
				// Skipping the colon
				i++;
				while (i < value.Length && value[i] != ',')
				{
					quantity += value[i];
					i++;
				}
				
				if (objectValue.Contains("bird"))
				{
					// A quantity that is not an integer makes XmlConvert throw.
					count += XmlConvert.ToInt32(quantity);					
				}
			}
		}
		
		return count;
	}
}
