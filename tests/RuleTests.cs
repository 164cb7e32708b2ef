/*
 * Checks the rules under the screens one at a time: unlock order, best dove counts, achievement
 * thresholds and pack finishing. It also covers layer parsing, level files, moving tiles, paths,
 * tweens, frame animation and steering. Save-based cases go through Play.Launch with a text of
 * key=value lines. A level file passed as Launch's third argument switches to the Windows player
 * so the game loads it. Path, Tween and FrameAnimation are built directly, and the private
 * DoveCountForLayer is reached through reflection.
 */
using System.Reflection;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

/// <summary>The rules that the screens and levels rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// Level 10 stays locked though every flag is set. A levelUnlocked key, a finished pack, or
	/// lastLevelPlayedInPack0=4 each opens level 3 on its own. A last-played value of 4 does not
	/// open level 4, and pack 1's keys do not count for pack 0.
	/// </summary>
	[Theory]
	[InlineData(10, "levelUnlocked_0_10=1\npackFinished0=true\nlastLevelPlayedInPack0=9", false)]
	[InlineData(3, "levelUnlocked_0_3=1", true)]
	[InlineData(3, "packFinished0=true", true)]
	[InlineData(3, "lastLevelPlayedInPack0=4", true)]
	[InlineData(4, "lastLevelPlayedInPack0=4\npackFinished1=true\nlevelUnlocked_1_4=1", false)]
	public void IsLevelUnlockedChecksExistenceThenManualThenPackThenReached(int level, string save, bool unlocked)
	{
		Play.Launch("PackSelection", save);
		Assert.Equal(unlocked, GameController.instance.IsLevelUnlocked(level, 0));
	}

	[Fact]
	public void BestDovesOnlyRiseAndPackCountsKeepTheLegacyValueWhenLarger()
	{
		// The legacy pack value 45 beats the level sum 20+10=30. Level 2 keeps its best 5 and
		// ignores the later 3, giving 35, still under 45. Adding 11 for level 3 makes 46, which
		// wins.
		Play.Launch("PackSelection", "doveCollectedInPack0=45\ndoveCollectedInLevel_0_0=20\ndoveCollectedInLevel_0_1=10\n");
		GameController game = GameController.instance;
		Assert.False(game.IsDoveCountSavedInLevel(2, 0));
		game.SetDoveCollectedInLevel(2, 0, 5);
		game.SetDoveCollectedInLevel(2, 0, 3);
		Assert.Equal(5, game.GetDoveCollectedInLevel(2, 0));
		Assert.True(game.IsDoveCountSavedInLevel(2, 0));
		Assert.Equal(45, game.GetDoveCollectedInPack(0));
		game.SetDoveCollectedInLevel(3, 0, 11);
		Assert.Equal(46, game.GetDoveCollectedInPack(0));
		// Writing 40 to the pack does not lower the legacy value, which still reads 45.
		game.SetDoveCollectedInPack(0, 40);
		Assert.Equal(45, game.GetDoveCollectedInPackLegacy(0));
	}

	/// <summary>
	/// Achievements come from this run's doves plus the saved pack counts. 12+8=20 reaches 20, and
	/// 100 reaches 20 and 100. 87+69+85=241 stops short of ALL, while 88+69+85=242 reaches it.
	/// </summary>
	[Theory]
	[InlineData(19, "", "")]
	[InlineData(12, "doveCollectedInPack1=8", "20")]
	[InlineData(100, "", "20 100")]
	[InlineData(87, "doveCollectedInPack1=69\ndoveCollectedInPack2=85", "20 100")]
	[InlineData(88, "doveCollectedInPack1=69\ndoveCollectedInPack2=85", "20 100 ALL")]
	public void FinishingALevelReportsTheDoveAchievementsReached(int runDoves, string save, string reached)
	{
		Play.Launch("PackSelection", save);
		// Clearing after launch drops whatever pack selection reported, so only NextLevel's
		// achievements are joined.
		Engine.log.Clear();
		GameController.instance.doveCollectedInLevel = runDoves;
		GameController.instance.NextLevel();
		string reported = string.Join(" ", Engine.log.FindAll(line => line.StartsWith("play-games: achievement"))
			.ConvertAll(line => line.Replace("play-games: achievement ANDROID_ACHIEVEMENT_", "").Replace("_DOVES", "")));
		Assert.Equal(reached, reported);
	}

	[Fact]
	public void PackSelectionReportsTheAchievementOfEachFinishedPack()
	{
		// On launch, pack selection reports one achievement per finished pack; pack 3 is not
		// finished here.
		Play.Launch("PackSelection", "packFinished0=true\npackFinished1=true");
		Assert.Contains("play-games: achievement ANDROID_ACHIEVEMENT_FIRST_PACK", Engine.log);
		Assert.Contains("play-games: achievement ANDROID_ACHIEVEMENT_SECOND_PACK", Engine.log);
		Assert.DoesNotContain("play-games: achievement ANDROID_ACHIEVEMENT_THIRD_PACK", Engine.log);
	}

	[Fact]
	public void UnlockNextPackMarksThePackFinishedOnceAndQueuesTheNext()
	{
		// On pack 0, UnlockNextPack marks it finished and queues pack 1. With -1 queued, a second
		// call queues nothing. On pack 2 it marks the pack finished and leaves -1.
		Play.Launch("PackSelection");
		GameController game = GameController.instance;
		Assert.False(game.IsPackFinished(0));
		game.UnlockNextPack();
		Assert.True(game.IsPackFinished(0));
		Assert.Equal(1, game.GetPackToUnlock());
		game.SetPackToUnlock(-1);
		game.UnlockNextPack();
		Assert.Equal(-1, game.GetPackToUnlock());
		game.SetCurrentPack(2);
		game.UnlockNextPack();
		Assert.Equal(-1, game.GetPackToUnlock());
		Assert.True(game.IsPackFinished(2));
	}

	/// <summary>
	/// A bird entry adds its :quantity, or 1 without one, and other tiles add nothing: 3+1=4, then
	/// 1, then 0.
	/// </summary>
	[Theory]
	[InlineData("bird_a:3,rock,bird_b", 4)]
	[InlineData("wall:5,-,bird", 1)]
	[InlineData("wall:12", 0)]
	public void DoveCountForLayerAddsEachBirdOrItsQuantity(string layer, int doves)
	{
		// DoveCountForLayer is private, so it is called through reflection on a bare
		// GameController.
		MethodInfo count = typeof(GameController).GetMethod("DoveCountForLayer", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.Equal(doves, count.Invoke(new GameController(), new object[] { layer }));
	}

	[Fact]
	public void LevelFileGivesLayersRotationsPathsConnectionsAndMergedWalls()
	{
		// The 6x3 active layer fills rows from y 0: wall, wall, spike turned 90, gate, lock, wall;
		// then empty, start, switch, empty, moving, unknown; then six walls. Two conn entries tie
		// the switch at (2, 1) to the gate and the lock. The path sends the tile at (4, 1) toward
		// x 1.
		Play.Launch("PackSelection", "", "<level w=\"6\" h=\"3\"><active>wall:2,spike@90,gate,lock,wall,-,start,switch,-,moving,unknown,wall:6</active>"
			+ "<path x=\"4\" y=\"1\" pts=\"4,1;1,1\"/><conn mx=\"2\" my=\"1\" sx=\"3\" sy=\"0\"/><conn mx=\"2\" my=\"1\" sx=\"4\" sy=\"0\"/></level>");
		Game.Wait(1);
		TileMap map = LevelController.getActiveMap();
		// Empty and unknown entries leave no tile; the spike's 90 reads back as 270 degrees around
		// z.
		Assert.Null(map.getTile(0, 1));
		Assert.Null(map.getTile(5, 1));
		Assert.Equal(270, map.getTile(2, 0).tileObject.transform.eulerAngles.z);
		Assert.Equal("Start", map.getTile(1, 1).tileObject.tag);
		Tile switchTile = map.getTile(2, 1);
		Assert.Equal(new[] { map.getTile(3, 0), map.getTile(4, 0) }, switchTile.connection);
		Assert.True(switchTile.connection[0].shadow && switchTile.connection[1].shadow);
		// Tiles are 0.16 across, so half a tile past the switch's position still maps to the
		// switch.
		Assert.Same(switchTile, map.getTile(switchTile.tileObject.transform.position + new Vector3(0.08f, 0.08f)));
		// Adjacent walls share one collider. The six in row 2 make one 0.96 wide (6 x 0.16), with
		// (5, 2)'s own collider off. The pair in row 0 makes 0.32, and the wall at (5, 0), cut off
		// by the lock, keeps its own.
		Assert.Equal(0.96f, ((BoxCollider2D)map.getTile(0, 2).tileObject.collider2D).size.x, 3);
		Assert.False(map.getTile(5, 2).tileObject.collider2D.enabled);
		Assert.Equal(0.32f, ((BoxCollider2D)map.getTile(0, 0).tileObject.collider2D).size.x, 3);
		Assert.True(map.getTile(2, 0).tileObject.collider2D.enabled && map.getTile(5, 0).tileObject.collider2D.enabled);
		Vector3 moving = map.getTile(4, 1).tileObject.transform.position;
		Game.Wait(30);
		Assert.True(map.getTile(4, 1).tileObject.transform.position.x < moving.x - 0.1f);
		// Taking off reaches the switch; with its gate sound, the shadow of its first connected
		// tile is hidden.
		Play.TakeOff();
		Play.WaitFor("sound: sfx/gate");
		Assert.False(switchTile.connection[0].shadow.renderer.enabled);
	}

	[Fact]
	public void FollowingTileTurnsBackTowardThePlayerAndOneWithNoTileUnderItIsSkipped()
	{
		// The active following tile at (0, 1) has a path along row 1, and the player starts at
		// (13, 2); the background following entry at (2, 0) has no path at its cell.
		Play.Launch("PackSelection", "", "<level w=\"14\" h=\"3\"><bg>-:2,following</bg><active>-:14,following,-:26,start</active>"
			+ "<path x=\"0\" y=\"1\" pts=\"0,1;13,1\"/></level>");
		// After 90 frames the tile has moved right toward the player; moving the player to x 0
		// turns it back left within 5 frames.
		Game.Wait(90);
		Transform following = LevelController.getActiveMap().getTile(0, 1).tileObject.transform;
		float ahead = following.position.x;
		Assert.True(ahead > 0.3f);
		LevelController.getPlayer().transform.position = new Vector3(0, 0.16f, LevelController.getPlayer().transform.position.z);
		Game.Wait(5);
		Assert.True(following.position.x < ahead);
	}

	[Fact]
	public void PathRunsBackToItsFirstPoint()
	{
		// Points 0,0 to 2,0 span 0.32, which is 0.16 per tile. Distance past 0.32 comes back, 0.64
		// reaches the start again, and -0.16 reads like +0.16.
		TileMap map = new GameObject("map").AddComponent<TileMap>();
		map.setSize(4, 1);
		Path path = new Path();
		path.processPoints(map, "0,0;2,0");
		Assert.Equal(0.16f, path.getPosition(0.16f).x, 3);
		Assert.Equal(0.32f, path.getPosition(0.32f).x, 3);
		Assert.Equal(0.16f, path.getPosition(0.48f).x, 3);
		Assert.Equal(0.0f, path.getPosition(0.64f).x, 3);
		Assert.Equal(0.16f, path.getPosition(-0.16f).x, 3);
	}

	[Fact]
	public void TweenMovesTowardTheNextStateAndHoldsTheLast()
	{
		// Each state's duration is its time to reach the next state, so Length is 1+2=3. At 0.5, y
		// is halfway from 0 to 1. At 2, z is halfway from 0 to 4 through the two-second second
		// step. Past the end, the last state holds.
		Tween tween = new Tween();
		tween.states.Add(new Tween.TweenState { duration = 1, def = new Tween.ObjectDef { position = new Vector3(0, 0, 0) } });
		tween.states.Add(new Tween.TweenState { duration = 2, def = new Tween.ObjectDef { position = new Vector3(0, 1, 0) } });
		tween.states.Add(new Tween.TweenState { def = new Tween.ObjectDef { position = new Vector3(0, 1, 4) } });
		Assert.Equal(3, tween.Length());
		Assert.Equal(0.5f, tween.GetState(0.5f).position.y);
		Assert.Equal(2, tween.GetState(2).position.z);
		Assert.Equal(4, tween.GetState(10).position.z);
	}

	[Fact]
	public void FrameAnimationLoopsOrEndsOnItsLastFrame()
	{
		// The frames can be null because the test reads only indexes. Five updates leave the
		// one-shot on its last index 2 but not finished, while the loop, started at offset 1, has
		// wrapped to 0.
		Sprite[] frames = { null, null, null };
		FrameAnimation once = new FrameAnimation();
		FrameAnimation loop = new FrameAnimation();
		once.Init(frames, 30, false, true);
		loop.Init(frames, 30, true, true);
		loop.setFrameOffset(1);
		for (int i = 0; i < 5; i++)
		{
			once.UpdateAnimation();
			loop.UpdateAnimation();
		}
		Assert.Equal(2, once.getIndex());
		Assert.False(once.IsFinished());
		Assert.Equal(0, loop.getIndex());
		// A sixth update marks it finished with the index held at 2; Reset goes back to 0.
		once.UpdateAnimation();
		Assert.True(once.IsFinished());
		Assert.Equal(2, once.getIndex());
		once.Reset();
		Assert.Equal(0, once.getIndex());
	}

	[Fact]
	public void PlayerTurnsTowardTheHeldSideAndIgnoresAFingerOnTheCog()
	{
		// Holding on the cog for 10 frames does not take off, so the player stays in None.
		Play.StartLevel(0, 0);
		Game.Wait(60);
		PlayerController player = LevelController.getPlayer();
		Vector3 cog = Play.At("cog");
		Game.Hold(cog.x, cog.y, 10);
		Assert.Equal(PlayerController.PlayerState.None, player.getState());
		Game.Escape();
		Play.TakeOff();
		Vector3 camera = Camera.main.transform.position;
		// Holding left of the camera tilts the player above 10 degrees and rising within 6 frames;
		// holding right for 12 frames turns it below -10 degrees and falling.
		Game.Hold(camera.x - 1, camera.y, 6);
		Assert.True(player.rigidbody2D.rotation > 10 && player.rigidbody2D.velocity.y > 0);
		Game.Hold(camera.x + 1, camera.y, 12);
		Assert.True(player.rigidbody2D.rotation < -10 && player.rigidbody2D.velocity.y < 0);
	}
}
