/*
 * Builds a tile-based level from XML text and runs the level's lifecycle: start, restart, finish
 * and exit. Start loads the level named by GameController into four TileMap layers added to this
 * object, records the level as played and unlocked, and starts a FadeOut transition. Restart,
 * Finish and Exit only start a FadeIn and set a flag. FixedUpdate waits until the transition
 * reports None, then resets in place or loads another scene. Static getters reach the player,
 * camera and active map through the instance assigned in Start.
 */
using UnityEngine;
using System.Xml;
using AssemblyCSharp;

public class LevelController : MonoBehaviour
{
	public CameraController camera;
	public PlayerController player;
	public TransitionController transition;
	public GameObject[] tilePrefabs;
	public DovesCounterController dovesCounter;
    public GameObject movingTileShadow;

	/// <summary>
	/// The "active" layer. Start tiles, "path" entries and "conn" entries all look tiles up in this
	/// map, and getActiveMap returns it.
	/// </summary>
	protected TileMap map;
	protected TileMap bg;
	protected TileMap fg;
    protected TileMap bg2;
	
	/// <summary>
	/// Assigned in Start after LoadLevel has run. The static getters and DoveCollected dereference
	/// it, so calling them before Start throws a NullReferenceException.
	/// </summary>
	private static LevelController instance;
	/// <summary>
	/// These three flags are set by Restart, Exit and Finish, and are acted on in FixedUpdate only
	/// after the fade has finished.
	/// </summary>
	private bool restarting = false;
	private bool exiting = false;
	private bool finishing = false;
    protected AudioSource audio;
	
	private void Start() 
	{
		LoadLevel(GameController.instance.getCurrentLevelName());
		instance = this; 
		// Turns off collisions between the player's layer and the layer two above it. Reset
		// repeats this call after resetting the player.
		Physics2D.IgnoreLayerCollision(player.gameObject.layer, player.gameObject.layer + 2);
		transition.Fade(TransitionController.State.FadeOut);
        transition.displayLevelText();

        audio = gameObject.AddComponent<AudioSource>();
        audio.clip = Resources.Load("sfx/end") as AudioClip;

        // Per-level dove counters start at zero here. Reset zeroes them again, and DoveCollected
        // increments the collected count.
        GameController.instance.totalDoveInLevel = 0;
        GameController.instance.doveCollectedInLevel = 0;

        Utils.LogLevelStarted(GameController.instance.getCurrentLevelName());

        // Saves progress for the current pack: this level as the last one played, the running dove
        // total, and the level as unlocked.
        GameController.instance.SetLastLevelPlayedInPack(GameController.instance.GetCurrentPack(), GameController.instance.getCurrentLevel());
		GameController.instance.SaveDoveCurrentlyCollectedInPack(GameController.instance.GetCurrentPack(), GameController.instance.totalDoveCollected);
		GameController.instance.UnlockLevel(GameController.instance.getCurrentLevel(), GameController.instance.GetCurrentPack());
	}

	private void FixedUpdate ()
	{
		if (restarting || finishing)
		{
			if (transition.getState() == TransitionController.State.None)
			{
				// The end-screen request takes priority over a pending restart or finish. It
				// clears the last-played level with -1, and pack 2 loads a different ending scene.
				if (GameController.instance.shouldStartEndScreen) 
				{
					GameController.instance.SetLastLevelPlayedInPack(GameController.instance.GetCurrentPack(), -1);

                    if (GameController.instance.GetCurrentPack() == 2) {
                        Application.LoadLevel("GameEnding");
                    } else {
					    Application.LoadLevel("EndScreen");
                    }
				}
				else
				{
					// A restart resets the scene in place and returns, so the exit check below is
					// skipped this step. A finish reloads the "Level" scene, and Finish has
					// already called NextLevel before that reload.
					if (restarting) 
					{
                        GameController.instance.levelAttempts += 1;
						Reset();
						return;
					}
					else if (finishing)
					{
                        GameController.instance.levelAttempts += 1;
						Application.LoadLevel("Level");
					}
				}
			}
		}

		// Checked separately from restart and finish, so an exit fade leads to PackSelection once
		// the transition is None.
		if (exiting && transition.getState() == TransitionController.State.None)
		{
			Application.LoadLevel("PackSelection");
		}
	}

    public void StartAwakingSequence ()
    {
        camera.Shake();
    }

    public void LoadLevel (string levelName)
	{
		// Every call adds four new TileMap components to this object. Later calls do not remove
		// the earlier ones.
		bg = gameObject.AddComponent<TileMap>();
		map = gameObject.AddComponent<TileMap>();
		fg = gameObject.AddComponent<TileMap>();
        bg2 = gameObject.AddComponent<TileMap>();

        TextAsset textLevel;
        XmlDocument xmlDoc = new XmlDocument();

        // On the Windows player an external level location, when one is set, replaces the bundled
        // resource. The empty loop blocks the frame until the WWW request is done.
        if (GameController.instance.externalLevel != null && Application.platform == RuntimePlatform.WindowsPlayer)
        {
            textLevel = new TextAsset();
            WWW www = new WWW(GameController.instance.externalLevel);
            while (!www.isDone) {}
            xmlDoc.LoadXml(www.text);
        }
        else
        {
            textLevel = (TextAsset) Resources.Load(levelName, typeof(TextAsset));
            xmlDoc.LoadXml(textLevel.text);
        }
		// Only the first <level> element is read. If there is none, the layers are never sized or
		// filled, but bg2 is still moved in z below.
		XmlNodeList nList = xmlDoc.GetElementsByTagName("level");
		XmlNode node = null;
		if (nList.Count > 0) 
		{
			node = nList.Item(0);
		}

		if (node != null) 
		{
			//Get level size
			int width = XmlConvert.ToInt32(node.Attributes.GetNamedItem("w").Value);
			int height = XmlConvert.ToInt32(node.Attributes.GetNamedItem("h").Value);
			
			map.setSize(width, height);
			bg.setSize(width, height);
			fg.setSize(width, height);
            bg2.setSize(width, height);

			foreach (XmlNode layerChild in node.ChildNodes) 
			{
			   // Layer text is parsed only when the element's first child is a text node. The tile
			   // layers can appear in any order.
			   if (layerChild.Name == "active" && layerChild.FirstChild.NodeType == XmlNodeType.Text) 
				{
				   processLayer(map, layerChild.InnerText);
				}
	
			   if (layerChild.Name == "bg" && layerChild.FirstChild.NodeType == XmlNodeType.Text) 
				{
					processLayer(bg, layerChild.InnerText);
				}

               if (layerChild.Name == "bg2" && layerChild.FirstChild.NodeType == XmlNodeType.Text) 
                {
                    processLayer(bg2, layerChild.InnerText);
                }
					
			   if (layerChild.Name == "fg" && layerChild.FirstChild.NodeType == XmlNodeType.Text) 
				{
					processLayer(fg, layerChild.InnerText);
				}

				// Attaches a path to the tile at (x, y) in the active map. The "pts" string is
				// parsed against that map, and tiles tagged "Moving" also get the shadow prefab.
				if (layerChild.Name == "path")
				{
					int x = XmlConvert.ToInt32(layerChild.Attributes.GetNamedItem("x").Value);
					int y = XmlConvert.ToInt32(layerChild.Attributes.GetNamedItem("y").Value);
					string points = layerChild.Attributes.GetNamedItem("pts").Value;

					Tile tile = map.getTile(x, y);
					if (tile != null)
					{
						tile.path = new Path();
						tile.path.processPoints(map, points);

                        if (tile.tileObject.tag == "Moving") {
                            tile.SetShadow(movingTileShadow);
                        }
					}
				}

				// Links a master tile to a slave tile, both in the active map. The master's list
				// is created on first use, even when the slave lookup fails, and Gate or Lock
				// slaves get the shadow prefab.
				if (layerChild.Name == "conn")
				{
					int mX = XmlConvert.ToInt32(layerChild.Attributes.GetNamedItem("mx").Value);
					int mY = XmlConvert.ToInt32(layerChild.Attributes.GetNamedItem("my").Value);
					int sX = XmlConvert.ToInt32(layerChild.Attributes.GetNamedItem("sx").Value);
					int sY = XmlConvert.ToInt32(layerChild.Attributes.GetNamedItem("sy").Value);

					Tile masterTile = map.getTile(mX, mY);
					if (masterTile != null)
					{
						if (masterTile.connection == null)
						{
							masterTile.connection = new System.Collections.Generic.List<Tile>();
						}

						Tile slaveTile = map.getTile(sX, sY);
						if (slaveTile != null)
						{
							masterTile.connection.Add(slaveTile);

							if (slaveTile.tileObject.tag == "Gate" || slaveTile.tileObject.tag == "Lock")
							{
                                slaveTile.SetShadow(movingTileShadow);
							}
						}
					}
				}

                if (layerChild.Name == "bgColor") 
                {
                    camera.SetBackground(int.Parse(layerChild.InnerText));
                }
			}

		    // Runs once, after every child element has been processed.
		    map.simplify ();
		}

        // Puts the bg2 layer at z = 10, whether or not a level element was found.
        bg2.setPositionZ(10);
	}
	
	/// <summary>
	/// Parses comma-separated entries of the form "name" or "name:count". For example, "a:3,-,b"
	/// appends a three times, then "-" once, then b once. After each entry, the outer loop's i++
	/// steps over the comma. An empty count such as "a:" makes XmlConvert.ToInt32 throw a
	/// FormatException.
	/// </summary>
	private void processLayer(TileMap layer, string value)
	{
		for (int i = 0; i < value.Length; i++)
		{	
			string tileName = string.Empty;
			string numTilesString = string.Empty;
			
			for (; i < value.Length && (value[i] != ':' && value[i] != ','); i++)
			{
				tileName += value[i];
			}
			
			if (i >= value.Length || value[i] == ',')
			{
				appendTiles(layer, tileName, 1);
			}
			else
			{
				for (i = i + 1; i < value.Length && value[i] != ','; i++)
				{
					numTilesString += value[i];
				}
				
				appendTiles(layer, tileName, XmlConvert.ToInt32(numTilesString));
			}
		}
    }

    /// <summary>
    /// Start markers use the active map's current tile position even when another layer is being
    /// filled. After the special cases, every name, start markers included, still goes through the
    /// prefab lookup.
    /// </summary>
    private void appendTiles(TileMap layer, string tileName, int count)
    {
        //Special case
        if (tileName == "start")
        {
            // The two offsets add up to (-0.02, 0.04) from the tile position, and the camera is
            // centred on the result.
            Vector2 playerPos = map.getCurrentTilePosition() + new Vector2(0.2f, 0.08f) + new Vector2(-0.22f, -0.04f);
            player.setStartPosition(playerPos);
            camera.transform.position = new Vector3(playerPos.x, playerPos.y, camera.transform.position.z);
        }

        if (tileName == "start_right") 
        {
            // Side starts also set the player's start angle, +90 for right and -90 for left. The
            // camera is placed 0.34 above the player.
            Vector2 playerPos = map.getCurrentTilePosition() + new Vector2(-0.08f, 0.08f);
            player.setStartPosition(playerPos);
            player.SetStartAngle(90);
            camera.transform.position = new Vector3(playerPos.x, playerPos.y, camera.transform.position.z) + new Vector3(0.0f, 0.34f, 0);
        }

        if (tileName == "start_left") 
        {
            Vector2 playerPos = map.getCurrentTilePosition() + new Vector2(0.08f, 0.08f);
            player.setStartPosition(playerPos);
            player.SetStartAngle(-90);
            camera.transform.position = new Vector3(playerPos.x, playerPos.y, camera.transform.position.z) + new Vector3(0.0f, 0.34f, 0);
        }

        // "name@deg" gives a rotation that counts the other way: "x@90" gives 270, "x@0" and
        // "x@360" give 0, and "x@-90" gives 450 % 360 = 90.
        string[] splitted = tileName.Split('@');

        if (splitted.Length > 1)
        {
            int rotation = (360 - int.Parse(splitted[1])) % 360;
            layer.appendTiles(getTilePrefab(splitted[0]), count, rotation);
        }
        else
        {
            layer.appendTiles(getTilePrefab(tileName), count);
        }
    }
	
	/// <summary>
	/// "-" and any unknown name both return null. When several prefabs share a name, the first one
	/// in tilePrefabs wins.
	/// </summary>
	private GameObject getTilePrefab(string name) 
	{
		if (name == "-")
			return null;
		
		foreach (GameObject it in tilePrefabs)
		{
			if (it.name == name)
			{
				return it;
			}
		}

        return null;
    }

    /// <summary>
    /// On the Windows player this reloads the whole scene instead of resetting objects. Everywhere
    /// else it clears the three flags, calls Reset on each tagged object found and on the player
    /// and camera, and fades out again.
    /// </summary>
    public void Reset ()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.LoadLevel("Level");
            return;
        }

		restarting = false;
		exiting = false;
		finishing = false;

        GameObject[] birds = GameObject.FindGameObjectsWithTag("Bird");
        foreach (GameObject bird in birds)
        {
            BirdController birdScript = bird.GetComponent<BirdController>();
            birdScript.Reset();
        }

        GameObject[] start = GameObject.FindGameObjectsWithTag("Start");
        foreach (GameObject oneStart in start)
        {
            StartController startScript = oneStart.GetComponent<StartController>();
            if (startScript != null)
            {
                startScript.Reset();
            }
        }

        GameObject[] switches = GameObject.FindGameObjectsWithTag("Switch");
		foreach (GameObject oneSwitch in switches)
		{
			SwitchController switchScript = oneSwitch.GetComponent<SwitchController>();
			if (switchScript != null)
			{
				switchScript.Reset();
			}
		}

		// Objects tagged "FilledTile" are reset through their SwitchController, the same component
		// used for switches.
		GameObject[] filledTiles = GameObject.FindGameObjectsWithTag("FilledTile");
		foreach (GameObject filledTile in filledTiles)
		{
			SwitchController switchScript = filledTile.GetComponent<SwitchController>();
			if (switchScript != null)
			{
				switchScript.Reset();
			}
		}

		GameObject[] blocks = GameObject.FindGameObjectsWithTag("SquashBlock");
		foreach (GameObject oneBlock in blocks)
		{
			SquashBlockController blockScript = oneBlock.GetComponent<SquashBlockController>();
			if (blockScript != null)
			{
				blockScript.Reset();
			}
		}

		GameObject[] keys = GameObject.FindGameObjectsWithTag("Key");
		foreach (GameObject oneKey in keys)
		{
			KeyController keyScript = oneKey.GetComponent<KeyController>();
			if (keyScript != null)
			{
				keyScript.Reset();
			}
		}

        player.Reset();
		
		GameController.instance.totalDoveInLevel = 0;
		GameController.instance.doveCollectedInLevel = 0;

		Physics2D.IgnoreLayerCollision(player.gameObject.layer, player.gameObject.layer + 2);
		camera.Reset();
		transition.Fade(TransitionController.State.FadeOut);
	}

    /// <summary>
    /// The scene is not reset until FixedUpdate sees that the fade is done.
    /// </summary>
    public void Restart()
    {
		transition.Fade(TransitionController.State.FadeIn);
		restarting = true;
	}
	
	/// <summary>
	/// Reloads the scene at once, without a fade and without the attempt count that a normal
	/// restart or finish adds.
	/// </summary>
	public void ImmediateRestart()
	{
		Application.LoadLevel("Level");
	}
	
	public void Exit()
    {
		transition.Fade(TransitionController.State.FadeIn);
		exiting = true;
	}
	
	public void ImmediateExit()
	{
		Application.LoadLevel("PackSelection");
	}

    /// <summary>
    /// The finishing flag makes repeat calls do nothing, so NextLevel and the end sound run once
    /// per finish. The sound plays only when sound effects are enabled.
    /// </summary>
    public void Finish()
    {
		if (finishing == false) {
			transition.Fade(TransitionController.State.FadeIn);
			finishing = true;
		    GameController.instance.NextLevel();

			if (GameController.instance.IsSfxEnabled())
            {
                audio.Play();
            }
		}
    }
	
	public static PlayerController getPlayer()
	{
		return instance.player;
	}
	
	public static TileMap getActiveMap()
	{
		return instance.map;
	}

	public static CameraController getCamera()
	{
		return instance.camera;
	}

    /// <summary>
    /// Updates both the level's collected count and the on-screen counter.
    /// </summary>
    public static void DoveCollected()
    {
		GameController.instance.doveCollectedInLevel++;
		instance.dovesCounter.DoveCollected();
    }
}
