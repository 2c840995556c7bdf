/*
 * Holds five shared style entries for the adjustment scroller. FieldRoot and SliderControlRoot
 * carry the same strings as Style_Field.FieldRoot and Style_Slider.SliderControlRoot, but each is
 * a separate instance.
 */
using UnityEngine;

public class Style_AdjustmentScroller
{
	public static StyleEntry AdjustmentScrollerRoot = new StyleEntry
	{
		Class = "adjustment-scroller-root",
	};

	public static StyleEntry HighButton = new StyleEntry
	{
		Class = "high-button",
	};

	public static StyleEntry LowButton = new StyleEntry
	{
		Class = "low-button",
	};

	public static StyleEntry FieldRoot = new StyleEntry
	{
		Class = "field-root",
	};

	public static StyleEntry SliderControlRoot = new StyleEntry
	{
		Class = "slider-control-root",
	};
}
