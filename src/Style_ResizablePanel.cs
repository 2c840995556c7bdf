/*
 * Holds eight style entries for a resizable panel: the root, whose string is resize-panel-root,
 * the hitboxes and hitbox classes, content, and the four side classes left, right, top and bottom.
 */
using UnityEngine;

public class Style_ResizablePanel
{
	public static StyleEntry ResizePanelRoot = new StyleEntry
	{
		Class = "resize-panel-root",
	};

	public static StyleEntry Hitboxes = new StyleEntry
	{
		Class = "hitboxes",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};

	public static StyleEntry Hitbox = new StyleEntry
	{
		Class = "hitbox",
	};

	public static StyleEntry Left = new StyleEntry
	{
		Class = "left",
	};

	public static StyleEntry Right = new StyleEntry
	{
		Class = "right",
	};

	public static StyleEntry Top = new StyleEntry
	{
		Class = "top",
	};

	public static StyleEntry Bottom = new StyleEntry
	{
		Class = "bottom",
	};
}
