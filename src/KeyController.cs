/*
 * Runs a key that blinks until the player comes within 0.32 units while flying, then follows the
 * player. Once the player is within 1.6 units of the connected lock, the key flies to the lock
 * instead. Near the lock it plays its disappear frames, hides itself, and opens the tiles
 * connected to its own tile one after another. If the player leaves Flying for Awaking while the
 * key is held, the key plays its disappear frames and hides. Reset puts the key and every
 * connected tile back.
 */
using UnityEngine;
using System;
using System.Collections;

public class KeyController : MonoBehaviour {

    protected PlayerController player;
    protected Tile parent;

    public GameObject keyShadowPrefab;
    public Sprite[] blinkFrames;
    public Sprite[] keyDisapearFrames;
    public Sprite gateShadow;
    public Sprite semiGateShadow;

    protected Tile lockTile;
    /// <summary>
    /// These distances are in world units. Following keeps the key about 0.16 from its target, and
    /// pickup happens within 0.32.
    /// </summary>
    protected float distanceToPlayerThreshold = 0.32f;
    protected float distanceToPlayerWhileFlying = 0.16f;
    /// <summary>
    /// This is the extra delay, in seconds, between opening one connected tile and the next.
    /// </summary>
    protected float unlockVelocity = 0.025f;
    protected float followingVelocity = 1.3f;
    protected float unlockDistance = 1.6f;

    protected bool collected;
    protected bool unlocked;
    protected Vector3 initPosition;
    protected AudioSource audio;
    protected AudioClip keyClip;
    protected AudioClip gateClip;

    protected GameObject shadow;

    private FrameAnimation blink = new FrameAnimation();
    private FrameAnimation disapear = new FrameAnimation();
    /// <summary>
    /// Records the player's state on frames where the player is Flying, so the first Awaking frame
    /// after flying can restart the disappear animation exactly once.
    /// </summary>
    protected PlayerController.PlayerState oldState;

    // Use this for initialization
	void Start () {
        player = LevelController.getPlayer();
        // The tile is looked up at a point 0.08 right of and 0.08 above the key's position.
        Vector2 pos = transform.position + new Vector3(0.08f, 0.08f, 0f);
        parent = LevelController.getActiveMap().getTile(pos);
        initPosition = transform.position;
        audio = gameObject.AddComponent<AudioSource>();
        keyClip = Resources.Load("sfx/key") as AudioClip;
        gateClip = Resources.Load("sfx/gate") as AudioClip;

        shadow = Instantiate(keyShadowPrefab) as GameObject;
        Utils.GetSpriteRenderer(shadow).color = GameController.instance.GetShadowColor();
        shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 0.25f);

        blink.Init(blinkFrames, 12f, true);
        disapear.Init(keyDisapearFrames, 12f, false);
    }

    // Update is called once per frame
    void Update() {
        if (renderer.enabled && !unlocked) {
            blink.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
        }

        // Following and unlocking happen only while the player is Flying. Other states return
        // early, after the disappear handling for a held key.
        if (player.getState() != PlayerController.PlayerState.Flying) {
            if (collected && player.getState() == PlayerController.PlayerState.Awaking) {
                if (oldState == PlayerController.PlayerState.Flying) {
                    disapear.Reset();
                    oldState = player.getState();
                    shadow.renderer.enabled = false;
                }
                if (disapear.IsFinished()) {
                    renderer.enabled = false;
                } else {
                    disapear.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
                }
            }
            return;
        }

        oldState = player.getState();

        if (renderer.enabled && unlocked) {
            Vector2 direction = lockTile.tileObject.transform.position - transform.position;
            // The key follows the lock at a standoff of 0.16, which is inside this 0.2 radius, so
            // the disappear frames play once it settles. The hidden renderer stops this branch
            // from running again.
            if (direction.magnitude < distanceToPlayerWhileFlying + 0.04f) {

                if (disapear.IsFinished()) {
                    renderer.enabled = false;
                    shadow.renderer.enabled = false;

                    if (parent != null && parent.connection != null) {
                        // Tiles are opened nearest-to-the-lock first. Tile i waits 0.1 + i × 0.025
                        // s, so the third tile opens at 0.15 s.
                        parent.connection.Sort((tile1, tile2) => {
                            return Vector2.Distance(tile1.tileObject.transform.position, lockTile.tileObject.transform.position).CompareTo(Vector2.Distance(tile2.tileObject.transform.position, lockTile.tileObject.transform.position));
                        });

                        int i = 0;
                        foreach (Tile tile in parent.connection) {
                            StartCoroutine(Unlock(0.1f + i * unlockVelocity, tile));
                            if (tile.tileObject) {
                                // The collider is switched off at once so the player can pass
                                // before the delayed coroutine reaches the tile.
                                tile.tileObject.collider2D.enabled = false;

                                if (tile.shadow) {
                                    Utils.GetSpriteRenderer(tile.shadow).sprite = semiGateShadow;
                                    StartCoroutine(HideGateShadow(0.1f, tile.shadow));
                                }
                            }
                            i++;
                        }

                        if (GameController.instance.IsSfxEnabled()) {
                            audio.clip = gateClip;
                            audio.Play();
                        }
                    }
                } else {
                    disapear.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
                }

            } else {
                // Drifting out of range restarts the disappear frames from the start.
                disapear.Reset();
            }

            // Speed grows with the distance beyond the 0.16 standoff. At 0.32 away the speed is
            // 1.3 × 0.16 / 0.16 = 1.3. At 0.16 it is 0, and closer than that the negative factor
            // pushes the key back.
            float distance = direction.magnitude - distanceToPlayerWhileFlying;

            direction.Normalize();
            rigidbody2D.velocity = direction * followingVelocity * distance / distanceToPlayerWhileFlying;
        } else if (collected) {
            // The unlocked flag is set only while a lock tile was found at pickup, and only once
            // the player is within 1.6 units of it.
            if (lockTile && Vector2.Distance(lockTile.tileObject.transform.position, player.transform.position) < unlockDistance) {
                unlocked = true;
            }

            Vector2 direction = player.transform.position - transform.position;

            float distance = direction.magnitude - distanceToPlayerWhileFlying;

            direction.Normalize();
            rigidbody2D.velocity = direction * followingVelocity * distance / distanceToPlayerWhileFlying;
        }

        if (!collected && Vector2.Distance(transform.position, player.transform.position) < distanceToPlayerThreshold) {
            collected = true;
            if (GameController.instance.IsSfxEnabled()) {
                audio.clip = keyClip;
                audio.Play();
            }
            // If several connected tiles are tagged "Lock", the last one in the list becomes
            // lockTile.
            foreach (Tile connection in parent.connection) {
                if (connection.tileObject != null && connection.tileObject.tag == "Lock") {
                    lockTile = connection;
                }
            }
        }

        // While the key is active, the shadow uses z + 1.25 instead of the 0.25 set in Start and
        // Reset.
        shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 1.25f);
    }

    /// <summary>
    /// After the delay, a tile with a GateTileController plays its opening animation, and any other
    /// tile is deactivated.
    /// </summary>
    private IEnumerator Unlock(float waitTime, Tile tile) {
        yield return new WaitForSeconds(waitTime);

        tile.tileObject.collider2D.enabled = false;
        GateTileController gateTile = tile.tileObject.GetComponent<GateTileController>();
        if (gateTile != null) {
            gateTile.Trigger();
        } else {
            tile.tileObject.SetActive(false);
        }
    }

    private IEnumerator HideGateShadow(float waitTime, GameObject obj) {
        yield return new WaitForSeconds(waitTime);
        obj.renderer.enabled = false;
    }

    /// <summary>
    /// Restores the key to its starting position and state. It then sorts the connected tiles from
    /// top to bottom and reactivates each one with its collider and full gate shadow, returning
    /// gate tiles to frame 0.
    /// </summary>
    public void Reset() {
        renderer.enabled = true;
        shadow.renderer.enabled = true;
        collected = false;
        unlocked = false;
        rigidbody2D.velocity = Vector2.zero;
        transform.position = initPosition;
        shadow.transform.position = transform.position + new Vector3(0.08f, -0.08f, 0.25f);
        blink.Reset();
        // Updating right after the reset shows the first blink frame immediately.
        blink.UpdateAnimation(Utils.GetSpriteRenderer(gameObject));
        if (parent != null && parent.connection != null) {
            parent.connection.Sort((tile1, tile2) => {
                return tile2.tileObject.transform.position.y.CompareTo(tile1.tileObject.transform.position.y);
            });

            foreach (Tile tile in parent.connection) {
                tile.tileObject.SetActive(true);
                tile.tileObject.collider2D.enabled = true;
                if (tile.shadow) {
                    tile.shadow.renderer.enabled = true;
                    Utils.GetSpriteRenderer(tile.shadow).sprite = gateShadow;
                }
                GateTileController gateTile = tile.tileObject.GetComponent<GateTileController>();
                if (gateTile != null) {
                    gateTile.Reset();
                }
            }
        }
    }
}
