/*
 * Holds five style entries for a context menu: its root, the item list root, the context item, and
 * the icon and label classes.
 */
using UnityEngine;

public class Style_ContextMenu
{
	public static StyleEntry ContextMenuRoot = new StyleEntry
	{
		Class = "context-menu-root",
	};

	public static StyleEntry ItemListRoot = new StyleEntry
	{
		Class = "item-list-root",
	};

	public static StyleEntry ContextItem = new StyleEntry
	{
		Class = "context-item",
	};

	public static StyleEntry Icon = new StyleEntry
	{
		Class = "icon",
	};

	public static StyleEntry Label = new StyleEntry
	{
		Class = "label",
	};
}
