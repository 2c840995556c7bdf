/*
 * Maps the three GeoJSON geometry kinds shown here (point, line and polygon) to StyleEntry class
 * names.
 */
using UnityEngine.UIElements;

public class Style_GeoJSON {

	public static StyleEntry GeojsonPoint = new StyleEntry { Class = "geojson-point" }; 
	public static StyleEntry GeojsonLine = new StyleEntry { Class = "geojson-line" }; 
	public static StyleEntry GeojsonPolygon = new StyleEntry { Class = "geojson-polygon" }; 
}
