/*
 * Moves the tile under this object along that tile's path so that it drifts toward the player.
 * Start looks the tile up, creates a tinted shadow and sets the path's own speed to 0. Each Update
 * samples the path a step ahead of and behind the parameter t and turns the acceleration toward
 * the player. It then steps and damps the speed and places the tile object at the new path point.
 */
using UnityEngine;

public class FollowingTileController : MonoBehaviour 
{
	public GameObject shadowPrefab;
	protected PlayerController player;
	protected Tile parent;
	protected float t = 0;
	
	protected GameObject shadow;
	
	protected float acceleration = 0.1f;
	protected float speed = 0.3f;
	
	private void Start()
	{
		player = LevelController.getPlayer ();
		// Looks up the tile 0.08 right and 0.08 up from this object's position; with no tile or no
		// path, Update does nothing.
		parent = LevelController.getActiveMap ().getTile (new Vector2 (this.transform.position.x + 0.08f, this.transform.position.y + 0.08f));

		shadow = Instantiate (shadowPrefab) as GameObject;
		Utils.GetSpriteRenderer(shadow).color = GameController.instance.GetShadowColor();
		shadow.transform.position = this.transform.position + new Vector3(0.08f, -0.08f, 5 );
		
		if (parent != null && parent.path != null)
		{
			// With the path's speed at 0, t and speed in this class drive the tile's position.
			parent.path.speed = 0;
		}
	}
	
	private void Update()
	{	
		if (parent != null && parent.path != null)
		{
			Vector2 t1 = parent.path.getPosition(t + (speed * Time.deltaTime));
			Vector2 t2 = parent.path.getPosition(t - (speed * Time.deltaTime));
			
			Vector2 p = player.transform.position;
			
			float d1 = Vector2.Distance (p, t1);
			float d2 = Vector2.Distance (p, t2);
			
			// Acceleration points toward the player: against the motion while the next sample is the
			// farther one, along it otherwise.
			if ((d1 > d2) == (acceleration * speed > 0))
			{
				acceleration = -acceleration;
			}

			speed += acceleration;
			
			t += (speed * Time.deltaTime);
			
			// Damping after the step bounds the speed: while the acceleration keeps the sign +0.1,
			// speed settles where s = 0.7(s + 0.1), about 0.23.
			speed *= 0.7f;

			Vector3 previousPosition = parent.tileObject.transform.position;
			Vector3 newPosition = new Vector3(parent.path.getPosition(t).x, parent.path.getPosition(t).y, previousPosition.z);
			parent.tileObject.transform.position = newPosition;
			
			// The shadow follows this object's transform, offset 0.08 right, 0.08 down and 5 in z.
			shadow.transform.position =this.transform.position + new Vector3(0.08f, -0.08f, 5 );
		}
	}
}
