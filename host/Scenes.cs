/*
 * Register hands Engine one builder per scene name. Each builder starts with Common, which makes
 * the camera, a GameController and a TransitionController. It then creates that scene's objects
 * with Place, Art, Button, Text and Prefab, and fills the controllers' public fields so they point
 * at each other. Level also takes the whole tile set from Tiles, and EndScreen and GameEnding
 * share SocialButtons. Children sit at an offset from their parent; objects without one sit at
 * world coordinates, many at the origin.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds each scene's objects in code, with the field values that its scripts read. There are no scene
/// files: art is blank placeholder sprites named after their field and index.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Game.Launch starts the game at Intro, so that name has to stay registered here.
	/// </summary>
	public static void Register()
	{
		Engine.Register("Intro", Intro);
		Engine.Register("Splash", Splash);
		Engine.Register("PackSelection", PackSelection);
		Engine.Register("Level", Level);
		Engine.Register("Credits", Credits);
		Engine.Register("EndScreen", EndScreen);
		Engine.Register("GameEnding", GameEnding);
	}

	// Helpers

	private static Sprite Blank(string name, int width = 16, int height = 16)
	{
		// The texture carries the name. The pivot is the centre and 100 pixels make a unit, so the
		// default 16 by 16 sprite covers 0.16 units, one TileMap cell.
		return Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
	}

	/// <summary>
	/// Names run field[0], field[1] and so on: Frames("playStates", 2) gives playStates[0] and
	/// playStates[1], and Button shows index 0 first.
	/// </summary>
	private static Sprite[] Frames(string field, int count)
	{
		Sprite[] frames = new Sprite[count];
		for (int i = 0; i < count; i++)
			frames[i] = Blank(field + "[" + i + "]");
		return frames;
	}

	/// <summary>A new object at (x, y) from its parent, or from the origin.</summary>
	private static GameObject Place(string name, float x, float y, Transform parent = null)
	{
		GameObject obj = new GameObject(name);
		// The world position is worked out from the parent's position before the parent is set, so
		// a child at (0, -0.6) under a cart at (3, 0) lands at (3, -0.6).
		obj.transform.position = parent != null ? parent.position + new Vector3(x, y) : new Vector3(x, y);
		obj.transform.parent = parent;
		return obj;
	}

	/// <summary>
	/// Without a sprite the object gets a blank of its own name. With shown false its renderer
	/// stays off, so Look leaves it out until something enables it.
	/// </summary>
	private static GameObject Art(string name, float x, float y, Transform parent = null, Sprite sprite = null, bool shown = true)
	{
		GameObject obj = Place(name, x, y, parent);
		SpriteRenderer renderer = obj.AddComponent<SpriteRenderer>();
		renderer.sprite = sprite ?? Blank(name);
		renderer.enabled = shown;
		return obj;
	}

	/// <summary>
	/// States[0] is the resting look; the 0.24-unit square collider is what touch tests such as
	/// PopupController's OverlapPoint hit.
	/// </summary>
	private static GameObject Button(string name, float x, float y, Sprite[] states, Transform parent = null, bool shown = true)
	{
		GameObject button = Art(name, x, y, parent, states[0], shown);
		button.AddComponent<BoxCollider2D>().size = new Vector2(0.24f, 0.24f);
		return button;
	}

	/// <summary>
	/// Look lists only objects that have a renderer, so a plain Renderer is added before the
	/// TextMesh; Look then prints the mesh as its quoted text.
	/// </summary>
	private static TextMesh Text(string name, float x, float y, Transform parent = null)
	{
		GameObject obj = Place(name, x, y, parent);
		obj.AddComponent<Renderer>();
		return obj.AddComponent<TextMesh>();
	}

	/// <summary>
	/// Scripts compare these tags, as PlayerController does with Finish and SwitchController with
	/// Switch. A collider is added only for a positive size. Its 0.08 offset is half a 0.16 cell,
	/// which centres the box on a tile whose position is its cell's bottom-left corner. Trigger
	/// colliders raise OnTriggerEnter2D instead of a collision.
	/// </summary>
	private static GameObject Prefab(string name, string tag = "Untagged", float collider = 0, bool trigger = false)
	{
		GameObject prefab = Engine.Prefab(name);
		prefab.tag = tag;
		prefab.AddComponent<SpriteRenderer>().sprite = Blank(name);
		if (collider > 0)
		{
			BoxCollider2D box = prefab.AddComponent<BoxCollider2D>();
			box.size = new Vector2(collider, collider);
			box.offset = new Vector2(0.08f, 0.08f);
			box.isTrigger = trigger;
		}
		return prefab;
	}

	/// <summary>The camera, the persistent GameController and the transition every scene has.</summary>
	private static TransitionController Common(out GameObject camera)
	{
		camera = new GameObject("camera");
		camera.tag = "MainCamera";
		// z -10 keeps the camera ahead of the sprites. Look and Game's touches measure from its x
		// and y, and orthographic size 1.8 gives a view 3.6 units high.
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>().orthographicSize = 1.8f;
		// Each scene adds its own GameController; scripts such as SwitchController reach one
		// through GameController.instance.
		new GameObject("gameController").AddComponent<GameController>();
		TransitionController transition = new GameObject("transition").AddComponent<TransitionController>();
		transition.camera = camera;
		transition.transitionTilePrefab = Prefab("transitionTile");
		transition.inSprites = Frames("inSprites", 4);
		transition.outSprites = Frames("outSprites", 4);
		// Ten prefabs, all named levelText, told apart only by their sprites levelTextSprites[0]
		// to [9].
		transition.levelTextSprites = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			transition.levelTextSprites[i] = Engine.Prefab("levelText");
			transition.levelTextSprites[i].AddComponent<SpriteRenderer>().sprite = Blank("levelTextSprites[" + i + "]");
		}
		return transition;
	}

	/// <summary>Calls the action once the scene has run for the given seconds, as an animation event would.</summary>
	private class AnimationEvent : MonoBehaviour
	{
		public float time;
		public Action action;

		private void Update()
		{
			// timeSinceLevelLoad counts from this scene's load, and the component turns itself off
			// before calling, so the action runs only once.
			if (Time.timeSinceLevelLoad >= time)
			{
				enabled = false;
				action();
			}
		}
	}

	// Scenes

	private static void Intro()
	{
		TransitionController transition = Common(out GameObject camera);
		GameObject logo = Art("intro", 0, 0);
		IntroController intro = logo.AddComponent<IntroController>();
		intro.transition = transition;
		AnimationEvent end = logo.AddComponent<AnimationEvent>();
		end.time = 2;
		end.action = intro.IntroFinished;
	}

	private static void Splash()
	{
		TransitionController transition = Common(out GameObject camera);
		Art("title", 0, 0).AddComponent<TitleScreenController>().transition = transition;
	}

	/// <summary>
	/// Cart i stands at titleGap + 3.4 × i along the strip, and the ads panel at titleGap + 3 ×
	/// 3.4.
	/// </summary>
	public const float PackSpacing = 3.4f;

	private static void PackSelection()
	{
		TransitionController transition = Common(out GameObject camera);
		// The title's collider is one view wide (PackSelectionController.Start): cart 1 stands a view width
		// and half a cart beyond the title, out of its reach.
		float titleGap = 2 * Utils.GetCorner(Utils.Corner.TopRight).x + 0.5f;
		GameObject strip = new GameObject("packs");
		PackSelectionController packs = strip.AddComponent<PackSelectionController>();
		packs.transition = transition;
		packs.camera = camera;
		packs.lockedCartSprite = Blank("lockedCartSprite");
		packs.cartSprite = Frames("cartSprite", 3);
		packs.insideCardSprite = Blank("insideCardSprite");
		// pack holds the title in 0, the carts in 1 to 3 and the ads panel in 4, while the lid,
		// card and count arrays index the carts from 0.
		packs.pack = new GameObject[5];
		packs.packFront = new GameObject[3];
		packs.packBack = new GameObject[3];
		packs.cardMenu = new CardMenuController[3];
		packs.doveCount = new TextMesh[3];
		packs.pack[0] = Art("title", 0, 0, strip.transform);
		packs.pack[0].AddComponent<BoxCollider2D>();
		packs.start = Art("start", 0, -0.5f, packs.pack[0].transform);
		Sprite[] digits = Frames("digitSprites", 10);
		for (int i = 0; i < 3; i++)
		{
			// If the view's half-width were 1.2, titleGap would be 2.9: the carts would stand at
			// 2.9, 6.3 and 9.7, and the ads panel at 13.1. Everything below hangs off the cart's
			// Transform.
			Transform cart = (packs.pack[i + 1] = Art("cart" + (i + 1), titleGap + PackSpacing * i, 0, strip.transform, packs.cartSprite[i])).transform;
			cart.gameObject.AddComponent<BoxCollider2D>();
			packs.doveCount[i] = Text("doveCount" + (i + 1), 0, -0.6f, cart);
			packs.packBack[i] = Art("lidBack" + (i + 1), 0, 0, cart);
			packs.packFront[i] = Art("lidFront" + (i + 1), 0, 0, cart);
			// packId 0 to 2 matches the card to its cart and to its slot in the arrays.
			CardMenuController card = packs.cardMenu[i] = Place("card" + (i + 1), 0, 0, cart).AddComponent<CardMenuController>();
			card.packId = i;
			card.digitSprites = digits;
			card.play = Button("play", 0.3f, -0.35f, card.playStates = Frames("playStates", 2), cart);
			card.back = Button("back", -0.3f, -0.35f, card.backStates = Frames("backStates", 2), cart);
			card.left = Button("left", -0.35f, 0.05f, card.leftStates = Frames("leftStates", 2), cart);
			card.right = Button("right", 0.35f, 0.05f, card.rightStates = Frames("rightStates", 2), cart);
			// levelInfo is a child of the cart and the parent of the pack number, both
			// level-number digits, the label and the dove icon, so moving it moves them together.
			Transform info = (card.levelInfo = Art("levelInfo", 0, 0.3f, cart, Blank("levelInfo"))).transform;
			card.packNumber = Art("packNumber", -0.1f, 0, info);
			card.levelNumber = new GameObject[] { Art("levelNumber", 0.05f, -0.25f, info), Art("levelNumber", 0.13f, -0.25f, info) };
			card.doveCountLabel = Text("doveCountLabel", 0.4f, 0.21f, info).gameObject;
			card.doveIcon = Art("doveIcon", 0, -0.4f, info);
		}
		GameObject adsPanel = packs.pack[4] = Art("ads", titleGap + PackSpacing * 3, 0.1f, strip.transform, null);
		// The ads panel's collider is 2 by 1.2 units, far larger than a button's.
		adsPanel.AddComponent<BoxCollider2D>().size = new Vector2(2.0f, 1.2f);
		packs.ads = adsPanel.AddComponent<AdsBoxController>();
		// Ads reads the "ads" text resource in Awake, so this scene needs that resource.
		packs.ads.ads = adsPanel.AddComponent<Ads>();
		packs.moreRalnozoButton = Button("moreGames", 0, -0.6f, packs.moreRalnozoButtonStates = Frames("moreRalnozoButtonStates", 2), adsPanel.transform);

		PackSelectionUIController ui = packs.ui = new GameObject("ui").AddComponent<PackSelectionUIController>();
		ui.parent = packs;
		// cog and dropdown sit at the UI object's origin; the other four buttons start hidden and
		// without a parent.
		ui.cog = Button("cog", 0, 0, ui.cogStates = Frames("cogStates", 2), ui.transform);
		ui.dropdown = Button("dropdown", 0, 0, ui.dropdownStates = Frames("dropdownStates", 2), ui.transform);
		ui.share = Button("share", 0, 0, ui.shareStates = Frames("shareStates", 2), null, false);
		ui.achievements = Button("achievements", 0, 0, ui.achievementsStates = Frames("achievementsStates", 2), null, false);
		ui.signIn = Button("signIn", 0, 0, ui.signInStates = Frames("signInStates", 2), null, false);
		ui.googleLeaderboard = Button("googleLeaderboard", 0, 0, ui.googleLeaderboardStates = Frames("googleLeaderboardStates", 2), null, false);

		// The popup and its yes and no buttons start hidden; PopupController.Show turns all three
		// on together.
		PopupController popup = packs.popup = Art("exitPopup", 0, 0, null, null, false).AddComponent<PopupController>();
		popup.packSelection = packs;
		popup.yes = Button("yes", -0.3f, -0.2f, Frames("yes", 1), popup.transform, false);
		popup.no = Button("no", 0.3f, -0.2f, Frames("no", 1), popup.transform, false);
	}

	/// <summary>Every tile name that the level files use.</summary>
	private static GameObject[] Tiles()
	{
		GameObject bird = Prefab("bird", "Bird", 0.1f);
		bird.layer = 10;
		bird.AddComponent<Rigidbody2D>();
		BirdController birdScript = bird.AddComponent<BirdController>();
		birdScript.shadowPrefab = Prefab("birdShadow");
		birdScript.idleAnimSprites = Frames("idleAnimSprites", 2);
		birdScript.flyingAnimSprites = Frames("flyingAnimSprites", 2);
		birdScript.idleShadowAnimSprites = Frames("idleShadowAnimSprites", 2);
		birdScript.flyingShadowAnimSprites = Frames("flyingShadowAnimSprites", 2);

		GameObject key = Prefab("key", "Key");
		key.layer = 10;
		key.AddComponent<Rigidbody2D>();
		KeyController keyScript = key.AddComponent<KeyController>();
		keyScript.keyShadowPrefab = Prefab("keyShadow");
		keyScript.blinkFrames = Frames("blinkFrames", 2);
		keyScript.keyDisapearFrames = Frames("keyDisapearFrames", 3);
		keyScript.gateShadow = Blank("gateShadow");
		keyScript.semiGateShadow = Blank("semiGateShadow");

		GameObject gate = Prefab("gate", "Gate", 0.16f);
		gate.AddComponent<GateTileController>().animFrames = Frames("gate.animFrames", 3);

		GameObject following = Prefab("following", "Following", 0.16f);
		following.AddComponent<FollowingTileController>().shadowPrefab = Prefab("followingShadow");

		GameObject switchTile = Prefab("switch", "Switch", 0.16f, true);
		SwitchController switchScript = switchTile.AddComponent<SwitchController>();
		switchScript.emptySprite = Blank("switch");
		switchScript.filledSprite = Blank("filledSwitch");

		GameObject squash = Prefab("squash", "SquashBlock", 0.16f);
		squash.AddComponent<SquashBlockController>();

		GameObject finish = Prefab("finish", "Finish", 0.16f, true);
		FinishAnimationController finishScript = finish.AddComponent<FinishAnimationController>();
		finishScript.pack1Frames = Frames("pack1Frames", 2);
		finishScript.pack2Frames = Frames("pack2Frames", 2);
		finishScript.pack3Frames = Frames("pack3Frames", 2);

		GameObject cloud = Prefab("cloud", "ForegroundCloud");
		// z -2 puts the cloud nearer the camera than z 0, and TileMap.appendTiles copies a
		// prefab's z to each tile it makes.
		cloud.transform.position = new Vector3(0, 0, -2);
		cloud.AddComponent<CloudColorChanger>().frames = Frames("cloud.frames", 4);

		GameObject[] tiles = { Prefab("wall", "Wall", 0.16f), Prefab("spike", "Spike", 0.16f), bird, key, gate, Prefab("lock", "Lock", 0.16f),
			Prefab("moving", "Moving", 0.16f), following, switchTile, squash, finish, cloud, Prefab("grass"),
			Prefab("start", "Start"), Prefab("start_right", "Start"), Prefab("start_left", "Start") };
		// The loop counts back from the end, so start, start_right and start_left must stay the
		// last three. Each gets frames under its own name, such as start_left.animFrames[0].
		for (int i = tiles.Length - 3; i < tiles.Length; i++)
			tiles[i].AddComponent<StartController>().animFrames = Frames(tiles[i].name + ".animFrames", 3);
		return tiles;
	}

	private static void Level()
	{
		TransitionController transition = Common(out GameObject camera);
		CameraController cameraScript = camera.AddComponent<CameraController>();

		GameObject playerObject = Art("player", 0, 0);
		playerObject.layer = 8;
		// The player's box is 0.06 units, well under a 0.16 cell.
		playerObject.AddComponent<BoxCollider2D>().size = new Vector2(0.06f, 0.06f);
		playerObject.AddComponent<Rigidbody2D>();
		PlayerController player = cameraScript.player = playerObject.AddComponent<PlayerController>();

		LevelController level = player.level = new GameObject("level").AddComponent<LevelController>();
		level.camera = cameraScript;
		level.player = player;
		level.transition = transition;
		level.tilePrefabs = Tiles();
		level.movingTileShadow = Prefab("movingTileShadow");
		DovesCounterController counter = level.dovesCounter = new GameObject("dovesCounter").AddComponent<DovesCounterController>();
		counter.camera = cameraScript;
		counter.numbers = Frames("numbers", 10);
		counter.figurePrefab = Prefab("figure");

		GameObject cog = Art("cog", 0, 0);
		cog.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
		// PlayerController.Update asks pause.isFingerOnCog every frame, so the pause field must be
		// set before the first frame.
		PauseController pause = player.pause = cog.AddComponent<PauseController>();
		pause.level = level;
		pause.cogButtonStates = Frames("cogButtonStates", 2);
		pause.stripePrefab = Prefab("stripe");
		pause.exitPrefab = Prefab("exit");
		pause.restartPrefab = Prefab("restart");
		pause.playPrefab = Prefab("play");
		// The pause buttons get a Button-sized collider on the prefab itself, so every copy made
		// from it has one.
		foreach (GameObject button in new[] { pause.exitPrefab, pause.restartPrefab, pause.playPrefab })
			button.AddComponent<BoxCollider2D>().size = new Vector2(0.24f, 0.24f);
		pause.exitButtonStates = Frames("exitButtonStates", 2);
		pause.restartButtonStates = Frames("restartButtonStates", 2);
		pause.startButtonStates = Frames("startButtonStates", 2);

		TouchTutorialController tutorial = new GameObject("tutorial").AddComponent<TouchTutorialController>();
		tutorial.player = player;
		tutorial.animFrames = Frames("finger", 2);
		tutorial.left = Art("leftFinger", 0, 0, tutorial.transform);
		tutorial.right = Art("rightFinger", 0, 0, tutorial.transform);
	}

	private static void Credits()
	{
		CreditsController credits = new GameObject("credits").AddComponent<CreditsController>();
		credits.transition = Common(out GameObject camera);
		Art("creditsText", 0, 0);
		// Only exit, musicOn, sfxOn and link have colliders; the Off and Over variants are plain
		// art.
		credits.exit = Button("exit", 0, 0, Frames("exit", 1));
		credits.exitOver = Art("exitOver", 0, 0);
		credits.musicOn = Button("musicOn", 0, 0, Frames("musicOn", 1));
		credits.musicOff = Art("musicOff", 0, 0);
		credits.musicOver = Art("musicOver", 0, 0);
		credits.sfxOn = Button("sfxOn", 0, 0, Frames("sfxOn", 1));
		credits.sfxOff = Art("sfxOff", 0, 0);
		credits.sfxOver = Art("sfxOver", 0, 0);
		credits.ralnozoOn = Button("link", 0, 0, Frames("link", 1));
		credits.ralnozoOver = Art("linkOver", 0, 0);
	}

	/// <summary>The seven buttons that the end screens index: game center, twitter, facebook, share, play, achievements, leaderboard.</summary>
	private static void SocialButtons(dynamic screen)
	{
		screen.gameCenter = Button("gameCenter", 0, 0, screen.gameCenterStates = Frames("gameCenterStates", 2));
		screen.twitter = Button("twitter", 0, 0, screen.twitterStates = Frames("twitterStates", 2));
		screen.facebook = Button("facebook", 0, 0, screen.facebookStates = Frames("facebookStates", 2));
		screen.share = Button("share", 0, 0, screen.shareStates = Frames("shareStates", 2));
		screen.play = Button("play", 0, 0, screen.playStates = Frames("playStates", 2));
		screen.achievements = Button("achievements", 0, 0, screen.achievementsStates = Frames("achievementsStates", 2));
		screen.googleLeaderboard = Button("googleLeaderboard", 0, 0, screen.googleLeaderboardStates = Frames("googleLeaderboardStates", 2));
	}

	private static void EndScreen()
	{
		EndScreenController end = new GameObject("endScreen").AddComponent<EndScreenController>();
		end.transition = Common(out GameObject camera);
		Art("endScreen", 0, 0.3f);
		// The doves text sits at the origin, with the end-screen art 0.3 above it.
		end.text = Text("doves", 0, 0);
		SocialButtons(end);
	}

	private static void GameEnding()
	{
		GameEndingController ending = new GameObject("gameEnding").AddComponent<GameEndingController>();
		ending.transition = Common(out GameObject camera);
		ending.head = Art("head", 0, 0);
		ending.vr = Art("vr", 0, 0);
		ending.eyes = Art("eyes", 0, 0);
		ending.eyes.AddComponent<Animator>();
		ending.colourLayer = Art("colourLayer", 0, 0);
		ending.bird1 = Art("bird1", 0, 0);
		ending.bird2 = Art("bird2", 0, 0);
		SocialButtons(ending);
	}
}
