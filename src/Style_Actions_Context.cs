/*
 * Groups ten shared style entries, one per context action: adjust, copy, delete, edit, favorite,
 * group, import, paste, settings and ungroup. Each Class string begins with actions_context-, and
 * code can reach each class name through a static field.
 */
using UnityEngine;

public class Style_Actions_Context
{
	/// <summary>
	/// Each initializer sets only Class, so any other StyleEntry member keeps whatever default the
	/// type gives it.
	/// </summary>
	public static StyleEntry Actions_contextAdjust = new StyleEntry
	{
		Class = "actions_context-adjust",
	};

	public static StyleEntry Actions_contextCopy = new StyleEntry
	{
		Class = "actions_context-copy",
	};

	public static StyleEntry Actions_contextDelete = new StyleEntry
	{
		Class = "actions_context-delete",
	};

	public static StyleEntry Actions_contextEdit = new StyleEntry
	{
		Class = "actions_context-edit",
	};

	public static StyleEntry Actions_contextFavorite = new StyleEntry
	{
		Class = "actions_context-favorite",
	};

	public static StyleEntry Actions_contextGroup = new StyleEntry
	{
		Class = "actions_context-group",
	};

	public static StyleEntry Actions_contextImport = new StyleEntry
	{
		Class = "actions_context-import",
	};

	public static StyleEntry Actions_contextPaste = new StyleEntry
	{
		Class = "actions_context-paste",
	};

	public static StyleEntry Actions_contextSettings = new StyleEntry
	{
		Class = "actions_context-settings",
	};

	/// <summary>
	/// Ungroup and Group are distinct entries with distinct strings, and neither is derived from
	/// the other.
	/// </summary>
	public static StyleEntry Actions_contextUngroup = new StyleEntry
	{
		Class = "actions_context-ungroup",
	};
}
