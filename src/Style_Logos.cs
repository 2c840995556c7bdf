/*
 * Holds one StyleEntry class name per logo, each created once and shared through a static field.
 */
using UnityEngine.UIElements;

public class Style_Logos {

	public static StyleEntry LogosGoogle = new StyleEntry { Class = "logos-google" }; 
	public static StyleEntry LogosMapbox = new StyleEntry { Class = "logos-mapbox" }; 
	public static StyleEntry LogosOversight = new StyleEntry { Class = "logos-oversight" }; 
}
