/*
 * Holds one style entry with the divider-root class, which several other style classes also
 * define.
 */
using UnityEngine;

public class Style_Divider
{
	public static StyleEntry DividerRoot = new StyleEntry
	{
		Class = "divider-root",
	};
}
