/*
 * Holds four style entries for the user follow frame: its root, plus content, label and button
 * classes.
 */
using UnityEngine;

public class Style_FollowFrame
{
	public static StyleEntry UserFollowFrameRoot = new StyleEntry
	{
		Class = "user-follow-frame-root",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};

	public static StyleEntry Label = new StyleEntry
	{
		Class = "label",
	};

	public static StyleEntry Button = new StyleEntry
	{
		Class = "button",
	};
}
