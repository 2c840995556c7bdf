/*
 * Holds eight style entries for a field layout: root, column, static row, row, medium, label,
 * reverse and control. Several of these strings, among them field-root, label, reverse and
 * control, are repeated in other style classes as separate instances.
 */
using UnityEngine;

public class Style_Field
{
	public static StyleEntry FieldRoot = new StyleEntry
	{
		Class = "field-root",
	};

	public static StyleEntry Column = new StyleEntry
	{
		Class = "column",
	};

	public static StyleEntry StaticRow = new StyleEntry
	{
		Class = "static-row",
	};

	public static StyleEntry Row = new StyleEntry
	{
		Class = "row",
	};

	public static StyleEntry Medium = new StyleEntry
	{
		Class = "medium",
	};

	public static StyleEntry Label = new StyleEntry
	{
		Class = "label",
	};

	public static StyleEntry Reverse = new StyleEntry
	{
		Class = "reverse",
	};

	public static StyleEntry Control = new StyleEntry
	{
		Class = "control",
	};
}
