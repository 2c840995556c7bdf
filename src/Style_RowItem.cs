/*
 * Holds six style entries for a row item: the root, the ignore-localization and ignore-prefix-gap
 * classes, and the prefix, description and content parts. Each is a StyleEntry with only Class
 * assigned.
 */
using UnityEngine;

public class Style_RowItem
{
	public static StyleEntry RowItemRoot = new StyleEntry
	{
		Class = "row-item-root",
	};

	public static StyleEntry IgnoreLocalization = new StyleEntry
	{
		Class = "ignore-localization",
	};

	public static StyleEntry IgnorePrefixGap = new StyleEntry
	{
		Class = "ignore-prefix-gap",
	};

	public static StyleEntry Prefix = new StyleEntry
	{
		Class = "prefix",
	};

	public static StyleEntry Description = new StyleEntry
	{
		Class = "description",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};
}
