/*
 * Holds six style entries for the asset edit view. The last Class string has the form of UI
 * Toolkit's built-in tree view item content class, and it is the same string as
 * Style_TreeView.UnityTreeView__itemContent.
 */
using UnityEngine;

public class Style_AssetEdit
{
	public static StyleEntry AssetEditRoot = new StyleEntry
	{
		Class = "asset-edit-root",
	};

	public static StyleEntry Preview = new StyleEntry
	{
		Class = "preview",
	};

	public static StyleEntry TreeField = new StyleEntry
	{
		Class = "tree-field",
	};

	public static StyleEntry Control = new StyleEntry
	{
		Class = "control",
	};

	public static StyleEntry LabelRoot = new StyleEntry
	{
		Class = "label-root",
	};

	public static StyleEntry UnityTreeView__itemContent = new StyleEntry
	{
		Class = "unity-tree-view__item-content",
	};
}
