/*
 * Holds twelve shared style entries for an adjustment field. Two of them, the root and the limb,
 * carry names with the adjustment-field- prefix, and ten carry short, unprefixed names such as
 * label, control, arrow, left and right. Those unprefixed strings match entries in other style
 * classes, for example label in Style_Field, yet each field here is its own StyleEntry instance.
 */
using UnityEngine;

public class Style_AdjustmentField
{
	public static StyleEntry AdjustmentFieldRoot = new StyleEntry
	{
		Class = "adjustment-field-root",
	};

	public static StyleEntry Label = new StyleEntry
	{
		Class = "label",
	};

	public static StyleEntry Control = new StyleEntry
	{
		Class = "control",
	};

	public static StyleEntry Fields = new StyleEntry
	{
		Class = "fields",
	};

	public static StyleEntry AdjustmentFieldLimb = new StyleEntry
	{
		Class = "adjustment-field-limb",
	};

	public static StyleEntry SingleLabel = new StyleEntry
	{
		Class = "single-label",
	};

	public static StyleEntry Reverse = new StyleEntry
	{
		Class = "reverse",
	};

	public static StyleEntry Arrow = new StyleEntry
	{
		Class = "arrow",
	};

	public static StyleEntry Translate = new StyleEntry
	{
		Class = "translate",
	};

	public static StyleEntry Rotate = new StyleEntry
	{
		Class = "rotate",
	};

	public static StyleEntry Left = new StyleEntry
	{
		Class = "left",
	};

	public static StyleEntry Right = new StyleEntry
	{
		Class = "right",
	};
}
