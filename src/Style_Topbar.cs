/*
 * Holds thirteen style entries for the top bar. They cover its root; the column and group classes;
 * roots for buttons, icons, labels, toggles and dividers; and the internet indicator, pressed,
 * dimension toggle, follow buttons root and user follow button root classes. Several of these
 * strings, such as button-root, icon-root and pressed, are defined again in other style classes,
 * each as its own instance.
 */
using UnityEngine;

public class Style_Topbar
{
	public static StyleEntry TopbarRoot = new StyleEntry
	{
		Class = "topbar-root",
	};

	public static StyleEntry Column = new StyleEntry
	{
		Class = "column",
	};

	public static StyleEntry Group = new StyleEntry
	{
		Class = "group",
	};

	public static StyleEntry ButtonRoot = new StyleEntry
	{
		Class = "button-root",
	};

	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};

	public static StyleEntry LabelRoot = new StyleEntry
	{
		Class = "label-root",
	};

	public static StyleEntry InternetIndicator = new StyleEntry
	{
		Class = "internet-indicator",
	};

	public static StyleEntry ToggleRoot = new StyleEntry
	{
		Class = "toggle-root",
	};

	public static StyleEntry Pressed = new StyleEntry
	{
		Class = "pressed",
	};

	public static StyleEntry DividerRoot = new StyleEntry
	{
		Class = "divider-root",
	};

	public static StyleEntry DimensionToggle = new StyleEntry
	{
		Class = "dimension-toggle",
	};

	public static StyleEntry FollowButtonsRoot = new StyleEntry
	{
		Class = "follow-buttons-root",
	};

	public static StyleEntry UserFollowButtonRoot = new StyleEntry
	{
		Class = "user-follow-button-root",
	};
}
