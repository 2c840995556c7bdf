/*
 * Holds one style entry with the header-root class name.
 */
using UnityEngine;

public class Style_Headers
{
	public static StyleEntry HeaderRoot = new StyleEntry
	{
		Class = "header-root",
	};
}
