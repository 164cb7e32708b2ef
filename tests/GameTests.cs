/*
 * Plays the game end to end through the Play helpers. Each test launches a scene on a fresh save
 * file and drives frames, touches, holds and Escape through Game. It then checks the text lines of
 * Game.Look and the lines the host printed to Engine.log. Look lines read as name, sprite and
 * position, and are matched by substring; log lines for scenes, sounds, analytics, game service
 * calls and URLs are matched whole. The log, PlayerPrefs, GameController.instance and the platform
 * are static and shared, so the assembly runs tests one at a time and Launch resets them at the
 * start of each.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's screens and levels, each played through the host's scenes and frame loop.</summary>
public class GameTests
{
	[Fact]
	public void LaunchWaitsOnTheTitleThenOpensPackSelectionWithItsMusic()
	{
		// Intro goes on to Splash by itself; 120 frames later the title is up but pack selection
		// has not loaded, so the title waits for a touch.
		Play.Launch("Intro");
		Play.WaitFor("scene: Splash");
		Game.Wait(120);
		Assert.Contains("title title at (0.00, 0.00)", Game.Look());
		Assert.Equal(0, Play.Count("scene: PackSelection"));
		// A touch at the centre leaves the title and loads pack selection, whose music line is
		// then in the log.
		Game.Touch(0, 0);
		Play.WaitFor("scene: PackSelection");
		Assert.Contains("sound: music/bg_00", Engine.log);
	}

	[Fact]
	public void PackSelectionScrollsShowsDoveCountsAndLocksPacks()
	{
		// The save unlocks level 0 of pack 0 and records 5 of its doves, so cart 1 shows 5/88
		// while cart 2 keeps the locked sprite.
		Play.Launch("PackSelection", "levelUnlocked_0_0=1\ndoveCollectedInLevel_0_0=5\n");
		// After these two touches cart 1 sits at the centre and no level has started.
		Game.Touch(3, 0);
		Game.Wait(60);
		Game.Touch(-2, 0);
		Game.Wait(60);
		Assert.Equal(0, Play.Count("scene: Level"));
		string look = Game.Look();
		Assert.Contains("cart1 cartSprite[0] at (0.00, 0.00)", look);
		Assert.Contains("doveCount1 \"5/88\"", look);
		// Cart 2 sits 3.40 to the right of the centred cart 1.
		Assert.Contains("cart2 lockedCartSprite at (3.40, 0.00)", look);
		// A touch on the right brings cart 2 to the centre, where its count reads -/- because the
		// pack is locked.
		Game.Touch(3, 0);
		Game.Wait(60);
		Assert.Contains("doveCount2 \"-/-\" at (0.00, -0.60)", Game.Look());
		// Choosing a locked cart only plays the locked sound; Escape then returns to the title.
		Game.Touch(0, 0);
		Game.Wait(60);
		Assert.Contains("sound: sfx/locked", Engine.log);
		Assert.Equal(0, Play.Count("scene: Level"));
		Game.Escape();
		Game.Wait(60);
		Assert.Contains("title title at (0.00, 0.00)", Game.Look());
	}

	[Fact]
	public void EscapeOnTheTitleAsksToQuit()
	{
		// Escape on the title opens the quit popup; its right button at (0.3, -0.2) closes it, and
		// the left one at (-0.3, -0.2) quits.
		Play.Launch("PackSelection");
		Game.Escape();
		Game.Wait(2);
		Assert.Contains("exitPopup exitPopup", Game.Look());
		// Of these two touches the second hits the right button; afterwards the popup is gone and
		// the title is back.
		Game.Touch(0, 0);
		Game.Touch(0.3f, -0.2f);
		Game.Wait(60);
		string look = Game.Look();
		Assert.DoesNotContain("exitPopup", look);
		Assert.Contains("title title at (0.00, 0.00)", look);
		// A second Escape closes the open popup without quitting.
		Game.Escape();
		Game.Wait(2);
		Game.Escape();
		Game.Wait(2);
		Assert.DoesNotContain("exitPopup", Game.Look());
		Game.Escape();
		Game.Wait(2);
		Game.Touch(-0.3f, -0.2f);
		Assert.Contains("quit", Engine.log);
	}

	[Fact]
	public void LevelCardPagesThroughUnlockedLevelsAndPlaysTheChosenOne()
	{
		// lastLevelPlayedInPack0=1 makes the card open on the second level, and level 0 holds 6 of
		// its 8 doves.
		Play.Launch("PackSelection", "lastLevelPlayedInPack0=1\nlevelUnlocked_0_0=1\ndoveCollectedInLevel_0_0=6\n");
		// The first touch leaves the title and the second picks pack 1.
		Game.Touch(0, 0);
		Game.Wait(60);
		Game.Touch(0, 0);
		Game.Wait(60);
		Assert.Contains("levelNumber digitSprites[2]", Game.Look());
		// The right arrow at (0.35, 0.05) past the last reached level only plays the locked sound
		// and leaves the card as it was.
		Game.Touch(0.35f, 0.05f);
		Assert.Equal("sound: sfx/locked", Engine.log[Engine.log.Count - 1]);
		Assert.Contains("levelNumber digitSprites[2]", Game.Look());
		Game.Touch(-0.35f, 0.05f);
		Assert.Contains("levelNumber digitSprites[1]", Game.Look());
		Assert.Contains("doveCountLabel \"6/8\"", Game.Look());
		// Left of the first level is locked too; the play button at (0.3, -0.35) then starts
		// level_1_1.
		Game.Touch(-0.35f, 0.05f);
		Assert.Equal("sound: sfx/locked", Engine.log[Engine.log.Count - 1]);
		Game.Touch(0.3f, -0.35f);
		Play.WaitFor("scene: Level");
		Assert.Contains("sound: music/background", Engine.log);
		Assert.Contains("analytics: level_started levels/pack1/level_1_1", Engine.log);
	}

	[Fact]
	public void LevelOnePlaysToItsFinishCountingDovesAndSavesTheBest()
	{
		Play.StartLevel(0, 0);
		// The finger hint is on screen before take-off.
		Assert.Contains("leftFinger finger", Game.Look());
		Play.TakeOff();
		// Level 0 holds 8 doves; one more frame lets the counter show numbers[8].
		Play.Until(() => GameController.instance.doveCollectedInLevel == 8);
		Game.Wait(1);
		Assert.Contains("figure(Clone) numbers[8]", Game.Look());
		// Finishing loads the Level scene again for the next level, so WaitFor waits for a second
		// scene line.
		Play.WaitFor("scene: Level");
		// By the first frame of that scene, several things are done: the best count is saved and
		// level_1_2 is reported. The second level's title is shown, level 1 is unlocked, and
		// lastLevelPlayedInPack0=1 is in the save file.
		Assert.Equal(8, GameController.instance.GetDoveCollectedInLevel(0, 0));
		Assert.Contains("analytics: level_started levels/pack1/level_1_2", Engine.log);
		Assert.Contains("levelText(Clone) levelTextSprites[1]", Game.Look());
		Assert.True(GameController.instance.IsLevelUnlocked(1, 0));
		Assert.Contains("lastLevelPlayedInPack0=1", File.ReadAllText(Play.prefs));
	}

	[Fact]
	public void TouchingAWallWakesThePlayerAndResetsTheLevelInPlace()
	{
		// Level 2 has a key; holding left of the camera for 40 frames steers the player into a
		// wall.
		Play.StartLevel(0, 2);
		PlayerController player = LevelController.getPlayer();
		Vector3 start = player.transform.position;
		Play.TakeOff();
		Play.WaitFor("sound: sfx/key");
		Vector3 camera = Camera.main.transform.position;
		Game.Hold(camera.x - 1, camera.y, 40);
		// These waits run in order: the player wakes, the key is hidden, then the player is back
		// in None.
		Play.Until(() => player.getState() == PlayerController.PlayerState.Awaking);
		Play.Until(() => !GameObject.FindGameObjectsWithTag("Key")[0].renderer.enabled);
		Play.Until(() => player.getState() == PlayerController.PlayerState.None);
		// The reset restores the start position, zero doves and the key, and the Level scene line
		// was printed only once, so the level was not reloaded.
		Assert.Equal(start, player.transform.position);
		Assert.Equal(0, GameController.instance.doveCollectedInLevel);
		Assert.True(GameObject.FindGameObjectsWithTag("Key")[0].renderer.enabled);
		Assert.Equal(1, Play.Count("scene: Level"));
	}

	[Fact]
	public void PauseMenuResumesRestartsAndExits()
	{
		// The pause buttons sit 0.48 below the camera at -0.64, 0 and +0.64; the camera moves with
		// the level, so its position is read again before each press.
		Play.StartLevel(0, 0);
		Play.TakeOff();
		Game.Wait(60);
		Game.Escape();
		// Escape pauses by setting Time.timeScale to 0; the right button resumes and leaves no
		// stripe objects.
		Assert.Equal(0, Time.timeScale);
		Vector3 camera = Camera.main.transform.position;
		Game.Touch(camera.x + 0.64f, camera.y - 0.48f);
		Assert.Equal(1, Time.timeScale);
		Assert.DoesNotContain("stripe", Game.Look());
		// Sending the app to the background pauses too; the centre button then restarts the level
		// in place without loading the scene again.
		Game.Background();
		Assert.Equal(0, Time.timeScale);
		camera = Camera.main.transform.position;
		Game.Touch(camera.x, camera.y - 0.48f);
		Play.Until(() => LevelController.getPlayer().getState() == PlayerController.PlayerState.None);
		Assert.Equal(1, Play.Count("scene: Level"));
		Game.Wait(30);
		// The cog reopens the menu, and the left button goes back to pack selection.
		Play.Touch("cog");
		camera = Camera.main.transform.position;
		Game.Touch(camera.x - 0.64f, camera.y - 0.48f);
		Play.WaitFor("scene: PackSelection");
	}

	[Fact]
	public void FinishingPackOneShowsTheEndScreenThenUnlocksPackTwo()
	{
		// Level 9 ends pack 1. The save adds 8 doves for level 0, and the end screen's 26/88 is
		// above that, so the pack total includes this run.
		Play.StartLevel(0, 9, "doveCollectedInLevel_0_0=8\n");
		Play.TakeOff();
		Play.WaitFor("scene: EndScreen");
		string look = Game.Look();
		Assert.Contains("doves \"26/88\"", look);
		Assert.Contains("share shareStates[0] at (0.00, -0.55)", look);
		// Launch signed out of the game service, so no leaderboard item shows; the score 26 and
		// the first pack achievement are still reported.
		Assert.DoesNotContain("googleLeaderboard", look);
		Assert.Contains("play-games: score 26", Engine.log);
		Assert.Contains("play-games: achievement ANDROID_ACHIEVEMENT_FIRST_PACK", Engine.log);
		Game.Escape();
		Play.WaitFor("scene: PackSelection");
		Assert.True(GameController.instance.IsPackFinished(0));
		// The 20-dove achievement appears once pack selection is back, with 26 doves counted.
		Assert.Contains("play-games: achievement ANDROID_ACHIEVEMENT_20_DOVES", Engine.log);
		HashSet<string> sprites = new HashSet<string>();
		// Over 100 frames cart 2 shows both its locked and its unlocked sprite, and it ends
		// unlocked at the centre.
		for (int frame = 0; frame < 100; frame++)
		{
			Game.Wait(1);
			sprites.Add(Utils.GetSpriteRenderer(Engine.objects.Find(obj => obj.name == "cart2")).sprite.name);
		}
		Assert.Equal(new HashSet<string> { "lockedCartSprite", "cartSprite[1]" }, sprites);
		Assert.Contains("cart2 cartSprite[1] at (0.00, 0.00)", Game.Look());
	}

	[Fact]
	public void PackThreeFlashesItsLightningAndEndsWithTheGameEnding()
	{
		// With packs 1 and 2 finished, level 9 of pack 3 runs; over 400 frames the camera's
		// background colour takes more than one value, which is the lightning.
		Play.StartLevel(2, 9, "packFinished0=true\npackFinished1=true\n");
		HashSet<string> skies = new HashSet<string>();
		for (int frame = 0; frame < 400; frame++)
		{
			Game.Wait(1);
			skies.Add(Camera.main.backgroundColor.ToString());
		}
		Assert.True(skies.Count > 1);
		Assert.Contains("cloud(Clone) cloud.frames[", Game.Look());
		// Finishing pack 3 loads the ending. 400 frames later its sounds and eyes animation have
		// played and the colour layer is nearly opaque.
		Play.TakeOff();
		Play.WaitFor("scene: GameEnding");
		Assert.Contains("play-games: achievement ANDROID_ACHIEVEMENT_THIRD_PACK", Engine.log);
		Game.Wait(400);
		Assert.Contains("sound: sfx/vr", Engine.log);
		Assert.Contains("sound: sfx/color", Engine.log);
		Assert.Contains("animation: eyes", Engine.log);
		Assert.True(Utils.GetSpriteRenderer(Engine.objects.Find(obj => obj.name == "colourLayer")).color.a > 0.9f);
		Assert.Contains("play playStates[0] at (2.60, -0.80)", Game.Look());
		// Escape from the ending marks pack 3 finished.
		Game.Escape();
		Play.WaitFor("scene: PackSelection");
		Assert.True(GameController.instance.IsPackFinished(2));
	}

	[Fact]
	public void CreditsTogglesAreKeptAcrossLaunches()
	{
		// Turning music and sound off is saved. Reopening the same save and restarting Credits
		// without Launch, which would write a new empty save, shows both still off.
		Play.Launch("Credits");
		Play.Touch("musicOn");
		Play.Touch("sfxOn");
		// The link touch opens a web page, seen as a url line.
		Play.Touch("link");
		Assert.Contains("url: http://www.ralnozo.com", Engine.log);
		PlayerPrefs.Open(Play.prefs);
		Engine.Start("Credits");
		Game.Wait(2);
		string look = Game.Look();
		Assert.Contains("musicOff", look);
		Assert.Contains("sfxOff", look);
		Game.Escape();
		Play.WaitFor("scene: PackSelection");
	}

	[Fact]
	public void DropdownSignInRebuildsItsItems()
	{
		// Launch leaves the player signed out, so the dropdown has no leaderboard item until
		// signIn succeeds; touching signIn a second time removes it again.
		Play.Launch("PackSelection");
		Game.Touch(0, 0);
		Game.Wait(60);
		Play.Touch("dropdown");
		Game.Wait(30);
		Assert.DoesNotContain("googleLeaderboard", Game.Look());
		Play.Touch("signIn");
		Game.Wait(30);
		Assert.Contains("play-games: sign-in succeeded", Engine.log);
		Play.Touch("googleLeaderboard");
		Play.Touch("share");
		Assert.Contains("play-games: shows leaderboard", Engine.log);
		Assert.Contains("share (All): Fly like a bird with 8bit Doves! Go get it! www.game-site.example #Ralnozo #Retro #8bitDoves", Engine.log);
		Play.Touch("signIn");
		Game.Wait(30);
		Assert.DoesNotContain("googleLeaderboard", Game.Look());
		// The cog on this screen opens Credits.
		Play.Touch("cog");
		Play.WaitFor("scene: Credits");
	}

	[Fact]
	public void AdsPanelRotatesItsAdsAndOpensTheShownOne()
	{
		Play.Launch("PackSelection");
		// After leaving the title, three scroll steps to the right bring the ads panel into view.
		Game.Touch(0, 0);
		for (int i = 0; i < 3; i++)
		{
			Game.Wait(60);
			Game.Touch(3, 0);
		}
		Game.Wait(10);
		Assert.Contains("ads ads/sky_race", Game.Look());
		// After 240 frames the panel has moved from sky_race to tile_quest and reported a
		// cross-promotion view; touching it opens that ad's page.
		Game.Wait(240);
		Assert.Contains("ads ads/tile_quest", Game.Look());
		Assert.Contains("analytics: cross_promotion_seen ", Engine.log);
		Game.Touch(0, 0.3f);
		Assert.Contains("url: http://www.game-site.example/tile-quest", Engine.log);
		Play.Touch("moreGames");
		Assert.Contains("url: http://www.game-site.example/games", Engine.log);
		Ads ads = Engine.objects.Find(obj => obj.name == "ads").GetComponent<Ads>();
		// With the images of units 0 and 2 cleared, all 130 further touches still open tile_quest:
		// 1 earlier touch plus 130 gives 131 lines.
		ads.units[0].image = ads.units[2].image = null;
		for (int i = 0; i < 130; i++)
			Game.Touch(0, 0.3f);
		Assert.Equal(131, Play.Count("url: http://www.game-site.example/tile-quest"));
		// Destroying the collider takes effect at once in this host; no frame is waited before the
		// check.
		Object.Destroy(ads.GetComponent<BoxCollider2D>());
		Assert.Null(ads.GetComponent<BoxCollider2D>());
	}

	[Fact]
	public void TestModeOnTheWindowsPlayerPlaysTheDataFoldersLevelAndReloadsIt()
	{
		// On the Windows player, Launch writes test.xml beside the save. Its 4x3 active layer
		// fills row by row from y 0, and wall:4 repeats a wall four times, so finish lands at (2,
		// 1).
		Play.Launch("PackSelection", "", "<level w=\"4\" h=\"3\"><active>wall:4,-,start,finish,wall,wall:4</active></level>");
		Game.Wait(1);
		Assert.Equal("Finish", LevelController.getActiveMap().getTile(2, 1).tileObject.tag);
		// Finishing the test level saves its dove count, here 0, under pack 0, level 0, and loads
		// the Level scene again.
		Play.TakeOff();
		Play.WaitFor("scene: Level");
		Assert.Equal(0, GameController.instance.GetDoveCollectedInLevel(0, 0));
		Assert.True(GameController.instance.IsDoveCountSavedInLevel(0, 0));
		// A file whose root is levels rather than level leaves no tile at (0, 0).
		Play.Launch("PackSelection", "", "<levels w=\"4\" h=\"3\"><active>wall:4</active></levels>");
		Game.Wait(30);
		Assert.Null(LevelController.getActiveMap().getTile(0, 0));
	}

	[Fact]
	public void DebugCallsCountPackOneDovesAndTakeAScreenshot()
	{
		Play.Launch("PackSelection");
		// Both debug calls run straight on the controller; pack 1 totals 88 doves, and the
		// screenshot line names level_1_1.
		GameController.instance.DovesCountDebug();
		GameController.instance.LevelScreenshots();
		Assert.Contains("Doves count = 88", Engine.log);
		Assert.Contains("screenshot: /Users/pelbevia/Desktop/Levels/levels/pack1/level_1_1.png", Engine.log);
	}
}
