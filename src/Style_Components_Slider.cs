/*
 * Holds the StyleEntry class names for the hue and opacity slider tracks, one static field each.
 */
using UnityEngine.UIElements;

public class Style_Components_Slider {

	public static StyleEntry Components_sliderHueTrack = new StyleEntry { Class = "components_slider-hue-track" }; 
	public static StyleEntry Components_sliderOpacityTrack = new StyleEntry { Class = "components_slider-opacity-track" }; 
}
