/*
 * Holds two style entries: the popup container root and a popup layer class.
 */
using UnityEngine;

public class Style_PopupContainer
{
	public static StyleEntry PopupContainerRoot = new StyleEntry
	{
		Class = "popup-container-root",
	};

	public static StyleEntry PopupLayer = new StyleEntry
	{
		Class = "popup-layer",
	};
}
