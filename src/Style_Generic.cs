/*
 * Holds seven style entries for a generic header: the root, icon, icon root, empty, title, close
 * and button root. Icon and IconRoot carry different strings, icon and icon-root, and so name
 * separate classes.
 */
using UnityEngine;

public class Style_Generic
{
	public static StyleEntry GenericHeaderRoot = new StyleEntry
	{
		Class = "generic-header-root",
	};

	public static StyleEntry Icon = new StyleEntry
	{
		Class = "icon",
	};

	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};

	public static StyleEntry Empty = new StyleEntry
	{
		Class = "empty",
	};

	public static StyleEntry Title = new StyleEntry
	{
		Class = "title",
	};

	public static StyleEntry Close = new StyleEntry
	{
		Class = "close",
	};

	public static StyleEntry ButtonRoot = new StyleEntry
	{
		Class = "button-root",
	};
}
