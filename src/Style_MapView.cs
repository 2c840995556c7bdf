/*
 * Holds fifteen shared style entries for the map view. They cover the mapview root; the map, hud
 * and panel areas; the left, right and row classes; and classes for the compass button root, logo,
 * attribution root, action group, icon root, settings, abs-button-container and
 * abs-icon-button-compass. AttributionRoot and IconRoot repeat strings that other style classes
 * also define, each here as a separate StyleEntry instance.
 */
using UnityEngine;

public class Style_MapView
{
	public static StyleEntry MapviewRoot = new StyleEntry
	{
		Class = "mapview-root",
	};

	public static StyleEntry Map = new StyleEntry
	{
		Class = "map",
	};

	public static StyleEntry Hud = new StyleEntry
	{
		Class = "hud",
	};

	public static StyleEntry Panel = new StyleEntry
	{
		Class = "panel",
	};

	public static StyleEntry Left = new StyleEntry
	{
		Class = "left",
	};

	public static StyleEntry Right = new StyleEntry
	{
		Class = "right",
	};

	public static StyleEntry Row = new StyleEntry
	{
		Class = "row",
	};

	public static StyleEntry CompassButtonRoot = new StyleEntry
	{
		Class = "compass-button-root",
	};

	public static StyleEntry Logo = new StyleEntry
	{
		Class = "logo",
	};

	public static StyleEntry AttributionRoot = new StyleEntry
	{
		Class = "attribution-root",
	};

	public static StyleEntry ActionGroup = new StyleEntry
	{
		Class = "action-group",
	};

	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};

	public static StyleEntry Settings = new StyleEntry
	{
		Class = "settings",
	};

	public static StyleEntry AbsButtonContainer = new StyleEntry
	{
		Class = "abs-button-container",
	};

	public static StyleEntry AbsIconButtonCompass = new StyleEntry
	{
		Class = "abs-icon-button-compass",
	};
}
