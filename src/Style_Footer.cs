/*
 * Holds three footer style classes: a confirmation footer, a dynamic buttons footer with its
 * button root, and Style_Footers, which declares no entries.
 */
using UnityEngine;

public class Style_Confirmation
{
	public static StyleEntry ConfirmationFooter = new StyleEntry
	{
		Class = "confirmation-footer",
	};
}

public class Style_DynamicButtonsFooter
{
	public static StyleEntry DynamicButtonsFooter = new StyleEntry
	{
		Class = "dynamic-buttons-footer",
	};

	public static StyleEntry ButtonRoot = new StyleEntry
	{
		Class = "button-root",
	};
}

public class Style_Footers
{
}
