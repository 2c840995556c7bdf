/*
 * Holds six style entries for the save edit view: root, dynamic buttons footer, and the save,
 * load, export and delete classes. The footer string matches
 * Style_DynamicButtonsFooter.DynamicButtonsFooter.
 */
using UnityEngine;

public class Style_SaveEdit
{
	public static StyleEntry SaveEditRoot = new StyleEntry
	{
		Class = "save-edit-root",
	};

	public static StyleEntry DynamicButtonsFooter = new StyleEntry
	{
		Class = "dynamic-buttons-footer",
	};

	public static StyleEntry Save = new StyleEntry
	{
		Class = "save",
	};

	public static StyleEntry Load = new StyleEntry
	{
		Class = "load",
	};

	public static StyleEntry Export = new StyleEntry
	{
		Class = "export",
	};

	public static StyleEntry Delete = new StyleEntry
	{
		Class = "delete",
	};
}
