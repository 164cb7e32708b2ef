/*
 * One cross-promotion entry that Ads builds: a loaded image and its address.
 */
using UnityEngine;

public class AdUnit
{
	public Texture2D image;
	public string url;
}
