/*
 * Holds two style entries: the input root and a confirmation footer class.
 */
using UnityEngine;

public class Style_Input
{
	public static StyleEntry InputRoot = new StyleEntry
	{
		Class = "input-root",
	};

	public static StyleEntry ConfirmationFooter = new StyleEntry
	{
		Class = "confirmation-footer",
	};
}
