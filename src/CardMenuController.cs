/*
 * Runs the level picker on a pack card. Show and Hide toggle its play, back, left and right
 * buttons and info panel, and while the card is shown Update polls the mouse against each button's
 * collider. Left and right step the selected level between 0 and the last unlocked level. Play
 * stores that level in GameController and asks the parent PackSelectionController to start the
 * pack, while back closes the sub menu. SetLevelText draws the 1-based level number from digit
 * sprites, along with the saved dove tally for that level.
 */
using UnityEngine;

public class CardMenuController : MonoBehaviour
{
	public PackSelectionController parentController;
	public Sprite[] playStates;
	public GameObject play;
	public Sprite[] backStates;
	public GameObject back;
	public Sprite[] leftStates;
	public GameObject left;
	public Sprite[] rightStates;
	public GameObject right;
	public Sprite[] digitSprites;
	public GameObject packNumber;
	public GameObject[] levelNumber;
	public GameObject levelInfo;
	public GameObject doveCountLabel;
	public GameObject doveIcon;

	public int packId;

	/// <summary>
	/// Zero-based index of the selected level; every call passes level + 1 to SetLevelText.
	/// </summary>
	protected int level;
	protected AudioSource audio;
	protected AudioClip select;
	protected AudioClip noSelect;

	private void Start()
	{
		Hide();
		level = GameController.instance.GetLastLevelPlayedInPack(packId);
		// A negative result from GetLastLevelPlayedInPack falls back to the first level.
		if (level < 0)
			level = 0;
		SetLevelText(level + 1);
		// Pack ids are zero-based, so pack 0 shows digit 1.
		Utils.GetSpriteRenderer(packNumber).sprite = digitSprites[packId + 1];
		audio = gameObject.AddComponent<AudioSource>();
		select = Resources.Load("sfx/select2") as AudioClip;
		noSelect = Resources.Load("sfx/locked") as AudioClip;
	}

	private void Update()
	{
		// The play button's renderer serves as the shown/hidden flag set by Show and Hide.
		if (play.renderer.enabled == true)
		{
			UpdateButtons();
			TextMesh text = doveCountLabel.GetComponent<TextMesh>();
			if (text != null)
			{
				// Keeps the dove icon just left of the label, whose width changes with the tally.
				doveIcon.transform.position = transform.position + new Vector3(-text.renderer.bounds.size.x + 0.32f, 0.51f, -0.5f);
			}
		}
	}

	public void Show()
	{
		play.renderer.enabled = true;
		back.renderer.enabled = true;
		left.renderer.enabled = true;
		right.renderer.enabled = true;
		levelInfo.SetActive(true);
		SetLevelText(level + 1);
	}

	public void Hide()
	{
		play.renderer.enabled = false;
		back.renderer.enabled = false;
		left.renderer.enabled = false;
		right.renderer.enabled = false;
		levelInfo.SetActive(false);
	}

	private void UpdateButtons()
	{
		Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// buttons and sprites share indexes (0 play, 1 back, 2 left, 3 right); each sprite pair
		// holds the normal look at 0 and the pressed look at 1.
		GameObject[] buttons = new GameObject[] {play, back, left, right};
		Sprite[][] sprites = new Sprite[][] { playStates, backStates, leftStates, rightStates};
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].activeSelf)
			{
				Utils.GetSpriteRenderer(buttons[i]).sprite = sprites[i][0];
				if (buttons[i].collider2D && buttons[i].collider2D.OverlapPoint(pos))
				{
					if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
					{
						Utils.GetSpriteRenderer(buttons[i]).sprite = sprites[i][1];
					}
					// Actions fire on release over a button, and only while the parent reports
					// this pack's sub menu as enabled.
					if (Input.GetMouseButtonUp(0) && parentController.IsSubMenuEnabled(packId))
					{
						if (i == 0)
						{
							GameController.instance.SetCurrentLevel(level);
							parentController.StartPack(packId, false);
						}
						else if (i == 1)
						{
							parentController.HideSubMenu(packId);
							if (GameController.instance.IsSfxEnabled())
							{
								this.audio.clip = select;
								this.audio.Play();
							}
						}
						else if (i == 2)
						{
							// A step below the first level is undone, and the locked sound plays
							// instead of select.
							level--;
							if (level < 0)
							{
								audio.clip = noSelect;
								level = 0;
							}
							else
							{
								audio.clip = select;
							}
							SetLevelText(level + 1);
							if (GameController.instance.IsSfxEnabled())
							{
								this.audio.Play();
							}
						}
						else if (i == 3)
						{
							// The step is kept only if GameController reports the new level
							// unlocked; otherwise it is undone with the locked sound.
							level++;
							if (!GameController.instance.IsLevelUnlocked(level, packId)) {
								level--;
								audio.clip = noSelect;
							}
							else
							{
								audio.clip = select;
							}
							SetLevelText(level + 1);
							if (GameController.instance.IsSfxEnabled())
							{
								this.audio.Play();
							}
						}
					}
				}
			}
		}
	}

	private void SetLevelText(int level)
	{
		// level is 1-based here. Values 1 to 9 use one digit sprite and larger values use two, so
		// 12 shows digitSprites[1] then digitSprites[2]; for values above 99, the % 10 keeps only
		// the last two digits.
		if (level < 10)
		{
			Utils.GetSpriteRenderer(levelNumber[0]).sprite = digitSprites[level];
			levelNumber[1].renderer.enabled = false;
			levelNumber[0].renderer.enabled = true;
		}
		else
		{
			levelNumber[0].renderer.enabled = true;
			levelNumber[1].renderer.enabled = true;
			Utils.GetSpriteRenderer(levelNumber[0]).sprite = digitSprites[(level / 10) % 10];
			Utils.GetSpriteRenderer(levelNumber[1]).sprite = digitSprites[level % 10];
		}
		TextMesh text = doveCountLabel.GetComponent<TextMesh>();
		if (text != null)
		{
			// Dove stats are stored by zero-based level, hence level - 1; with no saved counts the
			// label reads -/-.
			if (GameController.instance.IsDoveCountSavedInLevel(level - 1, packId))
			{
				text.text = GameController.instance.GetDoveCollectedInLevel(level - 1, packId).ToString() + "/" + GameController.instance.GetDoveCountInLevel(level - 1, packId).ToString();
			}
			else
			{
				text.text = "-/-";
			}
			doveIcon.transform.position = new Vector3(-text.renderer.bounds.size.x + 0.32f, 0.58f, -0.5f);
		}
	}
}
