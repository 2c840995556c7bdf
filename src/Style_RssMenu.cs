/*
 * Holds four style entries for the rss menu: its root, the item list root, the entry root and the
 * button root class names.
 */
using UnityEngine;

public class Style_RssMenu
{
	public static StyleEntry RssMenuRoot = new StyleEntry
	{
		Class = "rss-menu-root",
	};

	public static StyleEntry ItemListRoot = new StyleEntry
	{
		Class = "item-list-root",
	};

	public static StyleEntry RssMenuEntryRoot = new StyleEntry
	{
		Class = "rss-menu-entry-root",
	};

	public static StyleEntry ButtonRoot = new StyleEntry
	{
		Class = "button-root",
	};
}
