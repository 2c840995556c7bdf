/*
 * Holds five shared style entries whose Class strings all begin with assets-. Each initializer
 * sets nothing but Class.
 */
using UnityEngine;

public class Style_Assets
{
	public static StyleEntry AssetsImage = new StyleEntry
	{
		Class = "assets-image",
	};

	public static StyleEntry AssetsLocation = new StyleEntry
	{
		Class = "assets-location",
	};

	public static StyleEntry AssetsPin = new StyleEntry
	{
		Class = "assets-pin",
	};

	public static StyleEntry AssetsSecurityCamera = new StyleEntry
	{
		Class = "assets-security-camera",
	};

	public static StyleEntry AssetsAsset = new StyleEntry
	{
		Class = "assets-asset",
	};
}
