/*
 * Holds four style entries with UI Toolkit's base dropdown, scroll view, dropdown item and label
 * class names, each assigned through Class.
 */
using UnityEngine;

public class Style_UnityDropdown
{
	public static StyleEntry UnityBaseDropdown = new StyleEntry
	{
		Class = "unity-base-dropdown",
	};

	public static StyleEntry UnityScrollView = new StyleEntry
	{
		Class = "unity-scroll-view",
	};

	public static StyleEntry UnityBaseDropdown__item = new StyleEntry
	{
		Class = "unity-base-dropdown__item",
	};

	public static StyleEntry UnityLabel = new StyleEntry
	{
		Class = "unity-label",
	};
}
