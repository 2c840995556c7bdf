/*
 * Holds two style entries: the notification container root and the notification container class,
 * which have distinct strings.
 */
using UnityEngine;

public class Style_NotificationContainer
{
	public static StyleEntry NotificationContainerRoot = new StyleEntry
	{
		Class = "notification-container-root",
	};

	public static StyleEntry NotificationContainer = new StyleEntry
	{
		Class = "notification-container",
	};
}
