/*
 * Holds two style entries for the map settings menu: its root and its close button.
 */
using UnityEngine;

public class Style_MapSettingsMenu
{
	public static StyleEntry MapSettingsMenuRoot = new StyleEntry
	{
		Class = "map-settings-menu-root",
	};

	public static StyleEntry CloseButton = new StyleEntry
	{
		Class = "close-button",
	};
}
