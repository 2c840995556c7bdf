/*
 * Holds nine style entries for a tree view. Five of the strings follow UI Toolkit's built-in tree
 * view naming, from unity-tree-view to its item, indent, toggle and content parts. The rest are
 * label, icon and checkbox roots and an align-end class. UnityTreeView__itemContent holds the same
 * string as the entry of that name in Style_AssetEdit.
 */
using UnityEngine;

public class Style_TreeView
{
	public static StyleEntry UnityTreeView = new StyleEntry
	{
		Class = "unity-tree-view",
	};

	public static StyleEntry UnityTreeView__item = new StyleEntry
	{
		Class = "unity-tree-view__item",
	};

	public static StyleEntry UnityTreeView__itemIndent = new StyleEntry
	{
		Class = "unity-tree-view__item-indent",
	};

	public static StyleEntry UnityTreeView__itemToggle = new StyleEntry
	{
		Class = "unity-tree-view__item-toggle",
	};

	public static StyleEntry UnityTreeView__itemContent = new StyleEntry
	{
		Class = "unity-tree-view__item-content",
	};

	public static StyleEntry LabelRoot = new StyleEntry
	{
		Class = "label-root",
	};

	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};

	public static StyleEntry CheckboxRoot = new StyleEntry
	{
		Class = "checkbox-root",
	};

	public static StyleEntry AlignEnd = new StyleEntry
	{
		Class = "align-end",
	};
}
