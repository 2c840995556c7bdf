/*
 * Holds six style entries for a popup: the root, resizable, header, body and footer classes, and a
 * divider root. PopupHeader, PopupBody and PopupFooter share their strings with Style_Video's
 * entries of the same names.
 */
using UnityEngine;

public class Style_Popup
{
	public static StyleEntry PopupRoot = new StyleEntry
	{
		Class = "popup-root",
	};

	public static StyleEntry Resizable = new StyleEntry
	{
		Class = "resizable",
	};

	public static StyleEntry PopupHeader = new StyleEntry
	{
		Class = "popup-header",
	};

	public static StyleEntry PopupBody = new StyleEntry
	{
		Class = "popup-body",
	};

	public static StyleEntry PopupFooter = new StyleEntry
	{
		Class = "popup-footer",
	};

	public static StyleEntry DividerRoot = new StyleEntry
	{
		Class = "divider-root",
	};
}
