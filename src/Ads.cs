using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cross-promotion list, read from the "ads" resource: a "more" line with the more-games page, then
/// a line per ad with its image resource and its address.
/// </summary>
public class Ads : MonoBehaviour
{
	public List<AdUnit> units = new List<AdUnit>();

	protected string moreGamesUrl;

	private void Awake()
	{
		TextAsset list = Resources.Load("ads", typeof(TextAsset)) as TextAsset;
		foreach (string line in list.text.Split('\n'))
		{
			string[] fields = line.Trim().Split(' ');
			if (fields[0] == "more")
			{
				moreGamesUrl = fields[1];
			}
			else if (fields.Length == 2)
			{
				units.Add(new AdUnit { image = Resources.Load(fields[0]) as Texture2D, url = fields[1] });
			}
		}
	}

	public void OpenMoreRalnozo()
	{
		Application.OpenURL(moreGamesUrl);
	}
}
