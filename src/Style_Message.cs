/*
 * Holds three style entries for a message: its root, label and confirmation footer classes.
 */
using UnityEngine;

public class Style_Message
{
	public static StyleEntry MessageRoot = new StyleEntry
	{
		Class = "message-root",
	};

	public static StyleEntry Label = new StyleEntry
	{
		Class = "label",
	};

	public static StyleEntry ConfirmationFooter = new StyleEntry
	{
		Class = "confirmation-footer",
	};
}
