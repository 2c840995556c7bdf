/*
 * Holds ten style entries for a simple notification: root, header, icon root, feedback icon,
 * title, timestamp, close button, message, link and inverted. Each initializer assigns only Class.
 * The close-button string equals that of Style_MapSettingsMenu.CloseButton, but the two are
 * separate instances.
 */
using UnityEngine;

public class Style_SimpleNotification
{
	public static StyleEntry SimpleNotificationRoot = new StyleEntry
	{
		Class = "simple-notification-root",
	};

	public static StyleEntry Header = new StyleEntry
	{
		Class = "header",
	};

	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};

	public static StyleEntry FeedbackIcon = new StyleEntry
	{
		Class = "feedback-icon",
	};

	public static StyleEntry Title = new StyleEntry
	{
		Class = "title",
	};

	public static StyleEntry Timestamp = new StyleEntry
	{
		Class = "timestamp",
	};

	public static StyleEntry CloseButton = new StyleEntry
	{
		Class = "close-button",
	};

	public static StyleEntry Message = new StyleEntry
	{
		Class = "message",
	};

	public static StyleEntry Link = new StyleEntry
	{
		Class = "link",
	};

	public static StyleEntry Inverted = new StyleEntry
	{
		Class = "inverted",
	};
}
