/*
 * Holds a single style entry carrying the line-root class name.
 */
using UnityEngine;

public class Style_Line
{
	public static StyleEntry LineRoot = new StyleEntry
	{
		Class = "line-root",
	};
}
