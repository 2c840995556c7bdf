/*
 * Holds two style entries for a tooltip: its root and content classes.
 */
using UnityEngine;

public class Style_Tooltip
{
	public static StyleEntry TooltipRoot = new StyleEntry
	{
		Class = "tooltip-root",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};
}
