using UnityEngine;

/// <summary>
/// The exit confirmation on pack selection: while it shows, yes quits the game, no or Escape hides it.
/// </summary>
public class PopupController : MonoBehaviour
{
	public PackSelectionController packSelection;
	public GameObject yes;
	public GameObject no;

	protected bool opening;

	private void Update()
	{
		// The frame that opened it is skipped, so the Escape that asked for it does not close it.
		if (!renderer.enabled || opening)
		{
			opening = false;
			return;
		}
		Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (Input.GetMouseButtonUp(0) && yes.collider2D.OverlapPoint(pos))
		{
			packSelection.Quit();
		}
		else if (Input.GetKeyDown(KeyCode.Escape) || (Input.GetMouseButtonUp(0) && no.collider2D.OverlapPoint(pos)))
		{
			SetVisible(false);
		}
	}

	public void Show()
	{
		SetVisible(true);
		opening = true;
	}

	private void SetVisible(bool visible)
	{
		renderer.enabled = visible;
		yes.renderer.enabled = visible;
		no.renderer.enabled = visible;
	}
}
