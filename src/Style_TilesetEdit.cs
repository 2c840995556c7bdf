/*
 * Holds two style entries for tileset editing: its root and a confirmation footer class.
 */
using UnityEngine;

public class Style_TilesetEdit
{
	public static StyleEntry TilesetEditRoot = new StyleEntry
	{
		Class = "tileset-edit-root",
	};

	public static StyleEntry ConfirmationFooter = new StyleEntry
	{
		Class = "confirmation-footer",
	};
}
