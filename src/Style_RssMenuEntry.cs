/*
 * Holds eight style entries for one rss menu entry: root, enabled toggle, available feedback,
 * enabled, name label, and an action class next to action-edit and action-delete. RssMenuEntryRoot
 * repeats a string that Style_RssMenu also defines.
 */
using UnityEngine;

public class Style_RssMenuEntry
{
	public static StyleEntry RssMenuEntryRoot = new StyleEntry
	{
		Class = "rss-menu-entry-root",
	};

	public static StyleEntry EnabledToggle = new StyleEntry
	{
		Class = "enabled-toggle",
	};

	public static StyleEntry AvailableFeedback = new StyleEntry
	{
		Class = "available-feedback",
	};

	public static StyleEntry Enabled = new StyleEntry
	{
		Class = "enabled",
	};

	public static StyleEntry NameLabel = new StyleEntry
	{
		Class = "name-label",
	};

	public static StyleEntry Action = new StyleEntry
	{
		Class = "action",
	};

	public static StyleEntry ActionEdit = new StyleEntry
	{
		Class = "action-edit",
	};

	public static StyleEntry ActionDelete = new StyleEntry
	{
		Class = "action-delete",
	};
}
