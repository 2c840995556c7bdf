/*
 * Holds one style entry for the notification handle root class name.
 */
using UnityEngine;

public class Style_NotificationHandle
{
	public static StyleEntry NotificationHandleRoot = new StyleEntry
	{
		Class = "notification-handle-root",
	};
}
