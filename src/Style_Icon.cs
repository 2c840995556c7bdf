/*
 * Holds one shared style entry with the icon-root class name.
 */
using UnityEngine;

public class Style_Icon
{
	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};
}
