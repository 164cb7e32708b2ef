/*
 * Shows a rotating cross-promotion banner from the shared ads list once visible is set. Update
 * waits until the first unit has an image, then UpdateAds moves on to the next unit with an image
 * every adDisplayTime seconds and fades the sprite in and out at each end of that span.
 * SetSpriteTexture rebuilds the sprite and its click collider, and Clicked opens the URL of
 * whichever unit is shown.
 */
using UnityEngine;

public class AdsBoxController : MonoBehaviour
{
	public Ads ads;

	protected SpriteRenderer spriteRenderer;
	/// <summary>
	/// -1 means no ad has been shown yet; UpdateAds and Clicked do nothing until it holds a valid
	/// index.
	/// </summary>
	protected int currentAdId = -1;
	protected float startDisplayingAdTime;
	protected float adDisplayTime = 4.0f;
	protected float adTransitionTime = 0.3f;
	public bool visible = false;

	private void Start ()
	{
		spriteRenderer = renderer as SpriteRenderer;
	}

	private void Update()
	{
		if (!visible)
			return;
		// Only unit 0 starts the cycle, and only once its image is present; until then this check
		// repeats every frame.
		if (currentAdId < 0)
		{
			if (ads.units.Count > 0)
			{
				AdUnit unit = ads.units[0];
				if (unit.image != null)
				{
					SetSpriteTexture(unit.image);
					currentAdId = 0;
					startDisplayingAdTime = Time.timeSinceLevelLoad;
				}
			}
		}
		UpdateAds();
	}

	private void UpdateAds()
	{
		if (currentAdId >= 0)
		{
			if (Time.timeSinceLevelLoad - startDisplayingAdTime > adDisplayTime)
			{
				// Wraps to 0 after the last unit, so with 3 units the order is 0, 1, 2, 0; a unit with
				// no image yet is passed over.
				do
				{
					currentAdId = (currentAdId + 1) % ads.units.Count;
				}
				while (ads.units[currentAdId].image == null);
				AdUnit unit = ads.units[currentAdId];
				SetSpriteTexture(unit.image);
				startDisplayingAdTime = Time.timeSinceLevelLoad;
				Utils.LogCrossPromotionSeen();
			}
			// Despite the name this is seconds into the current ad, and it drives the RGB
			// channels, not alpha, so the sprite darkens to black rather than turning transparent.
			// With the defaults, at 0.15 s the channels are 0.15 / 0.3 = 0.5; between 0.3 and 3.7
			// s they are left as they are; at 3.85 s they are (4 - 3.85) / 0.3 = 0.5.
			float alpha = Time.timeSinceLevelLoad - startDisplayingAdTime;
			Color color = spriteRenderer.color;
			if (alpha <= adTransitionTime)
			{
				color.r = alpha / adTransitionTime;
				color.g = alpha / adTransitionTime;
				color.b = alpha / adTransitionTime;
			}
			if (alpha > (adDisplayTime - adTransitionTime))
			{
				color.r = (adDisplayTime - alpha) / adTransitionTime;
				color.g = (adDisplayTime - alpha) / adTransitionTime;
				color.b = (adDisplayTime - alpha) / adTransitionTime;
			}
			spriteRenderer.color = color;
		}
	}

	private void SetSpriteTexture(Texture2D texture)
	{
		texture.filterMode = FilterMode.Point;
		// The pivot is the sprite centre, and 100 pixels make one world unit.
		spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// The one BoxCollider2D, added on the first call, is sized to the sprite bounds in world
		// units at 100 pixels per unit.
		BoxCollider2D collider = GetComponent<BoxCollider2D>();
		if (collider == null)
			collider = gameObject.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(spriteRenderer.sprite.bounds.size.x, spriteRenderer.sprite.bounds.size.y);
	}

	/// <summary>
	/// The click is logged before the current unit's URL is opened; clicks before the first ad
	/// appears are ignored.
	/// </summary>
	public void Clicked()
	{
		if (currentAdId >= 0)
		{
			Utils.LogCrossPromotionClicked(ads.units[currentAdId].url);
			Application.OpenURL(ads.units[currentAdId].url);
		}
	}
}
