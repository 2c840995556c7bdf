/*
 * Holds two shared style entries carrying the actions-settings and actions-close class names.
 */
using UnityEngine;

public class Style_Actions
{
	public static StyleEntry ActionsSettings = new StyleEntry
	{
		Class = "actions-settings",
	};

	public static StyleEntry ActionsClose = new StyleEntry
	{
		Class = "actions-close",
	};
}
