/*
 * Holds four style entries for group editing: root, list field, control and item class names. Each
 * is set only through Class.
 */
using UnityEngine;

public class Style_GroupEdit
{
	public static StyleEntry GroupEditRoot = new StyleEntry
	{
		Class = "group-edit-root",
	};

	public static StyleEntry ListField = new StyleEntry
	{
		Class = "list-field",
	};

	public static StyleEntry Control = new StyleEntry
	{
		Class = "control",
	};

	public static StyleEntry Item = new StyleEntry
	{
		Class = "item",
	};
}
