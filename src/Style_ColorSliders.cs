/*
 * Holds seven style entries for a color slider group: the root, preview and no-preview, the
 * sliders class, and the field, color and opacity slider classes. ColorSlidersRoot's string is
 * repeated in Style_Geojson as a separate instance.
 */
using UnityEngine;

public class Style_ColorSliders
{
	public static StyleEntry ColorSlidersRoot = new StyleEntry
	{
		Class = "color-sliders-root",
	};

	public static StyleEntry NoPreview = new StyleEntry
	{
		Class = "no-preview",
	};

	public static StyleEntry Preview = new StyleEntry
	{
		Class = "preview",
	};

	public static StyleEntry Sliders = new StyleEntry
	{
		Class = "sliders",
	};

	public static StyleEntry FieldRoot = new StyleEntry
	{
		Class = "field-root",
	};

	public static StyleEntry ColorSlider = new StyleEntry
	{
		Class = "color-slider",
	};

	public static StyleEntry OpacitySlider = new StyleEntry
	{
		Class = "opacity-slider",
	};
}
