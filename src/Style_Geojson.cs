/*
 * Holds two style entries: the geojson root and a color sliders root class.
 */
using UnityEngine;

public class Style_Geojson
{
	public static StyleEntry GeojsonRoot = new StyleEntry
	{
		Class = "geojson-root",
	};

	public static StyleEntry ColorSlidersRoot = new StyleEntry
	{
		Class = "color-sliders-root",
	};
}
