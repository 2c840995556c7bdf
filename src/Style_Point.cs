/*
 * Holds a single style entry with the point-root class name string.
 */
using UnityEngine;

public class Style_Point
{
	public static StyleEntry PointRoot = new StyleEntry
	{
		Class = "point-root",
	};
}
