/*
 * Holds six style entries whose Class strings follow UI Toolkit's built-in scroller and slider
 * naming, such as unity-scroller--vertical and unity-base-slider__dragger. The field names drop a
 * double hyphen but keep double underscores, so UnityScrollerVertical maps to
 * unity-scroller--vertical.
 */
using UnityEngine;

public class Style_ScrollBar
{
	public static StyleEntry UnityScroller = new StyleEntry
	{
		Class = "unity-scroller",
	};

	public static StyleEntry UnityScrollerVertical = new StyleEntry
	{
		Class = "unity-scroller--vertical",
	};

	public static StyleEntry UnityBaseSlider__dragContainer = new StyleEntry
	{
		Class = "unity-base-slider__drag-container",
	};

	public static StyleEntry UnityScrollerHorizontal = new StyleEntry
	{
		Class = "unity-scroller--horizontal",
	};

	public static StyleEntry UnitySlider__input = new StyleEntry
	{
		Class = "unity-slider__input",
	};

	public static StyleEntry UnityBaseSlider__dragger = new StyleEntry
	{
		Class = "unity-base-slider__dragger",
	};
}
