/*
 * Holds eight style entries for the recording menu: root, top row, record button, pressed, divider
 * root, timer, settings checkbox and checkbox root. Pressed uses the same string as
 * Style_Topbar.Pressed, and CheckboxRoot the same as Style_Checkbox.CheckboxRoot, each as its own
 * instance.
 */
using UnityEngine;

public class Style_RecordingMenu
{
	public static StyleEntry RecordingMenuRoot = new StyleEntry
	{
		Class = "recording-menu-root",
	};

	public static StyleEntry TopRow = new StyleEntry
	{
		Class = "top-row",
	};

	public static StyleEntry RecordButton = new StyleEntry
	{
		Class = "record-button",
	};

	public static StyleEntry Pressed = new StyleEntry
	{
		Class = "pressed",
	};

	public static StyleEntry DividerRoot = new StyleEntry
	{
		Class = "divider-root",
	};

	public static StyleEntry Timer = new StyleEntry
	{
		Class = "timer",
	};

	public static StyleEntry SettingsCheckbox = new StyleEntry
	{
		Class = "settings-checkbox",
	};

	public static StyleEntry CheckboxRoot = new StyleEntry
	{
		Class = "checkbox-root",
	};
}
