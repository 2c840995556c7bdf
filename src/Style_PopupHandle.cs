/*
 * Holds four style entries for a popup handle: its root, the popup item, a no-gap class and a
 * divider root.
 */
using UnityEngine;

public class Style_PopupHandle
{
	public static StyleEntry PopupHandleRoot = new StyleEntry
	{
		Class = "popup-handle-root",
	};

	public static StyleEntry PopupItem = new StyleEntry
	{
		Class = "popup-item",
	};

	public static StyleEntry NoGap = new StyleEntry
	{
		Class = "no-gap",
	};

	public static StyleEntry DividerRoot = new StyleEntry
	{
		Class = "divider-root",
	};
}
