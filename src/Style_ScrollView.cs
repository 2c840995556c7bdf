/*
 * Holds four style entries for UI Toolkit's scroll view element names, from unity-scroll-view down
 * to its content container. UnityScrollView repeats the string of
 * Style_UnityDropdown.UnityScrollView.
 */
using UnityEngine;

public class Style_ScrollView
{
	public static StyleEntry UnityScrollView = new StyleEntry
	{
		Class = "unity-scroll-view",
	};

	public static StyleEntry UnityScrollView__contentAndVerticalScrollContainer = new StyleEntry
	{
		Class = "unity-scroll-view__content-and-vertical-scroll-container",
	};

	public static StyleEntry UnityScrollView__contentViewport = new StyleEntry
	{
		Class = "unity-scroll-view__content-viewport",
	};

	public static StyleEntry UnityScrollView__contentContainer = new StyleEntry
	{
		Class = "unity-scroll-view__content-container",
	};
}
