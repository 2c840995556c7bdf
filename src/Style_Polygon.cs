/*
 * Holds a single style entry whose Class is the polygon-root name.
 */
using UnityEngine;

public class Style_Polygon
{
	public static StyleEntry PolygonRoot = new StyleEntry
	{
		Class = "polygon-root",
	};
}
