/*
 * Holds four style entries for the move and rotate arrow buttons, left and right. Each Class
 * string starts with buttons_arrows-, and the field names keep that underscore.
 */
using UnityEngine;

public class Style_Buttons_Arrows
{
	public static StyleEntry Buttons_arrowsMoveLeft = new StyleEntry
	{
		Class = "buttons_arrows-move-left",
	};

	public static StyleEntry Buttons_arrowsMoveRight = new StyleEntry
	{
		Class = "buttons_arrows-move-right",
	};

	public static StyleEntry Buttons_arrowsRotateLeft = new StyleEntry
	{
		Class = "buttons_arrows-rotate-left",
	};

	public static StyleEntry Buttons_arrowsRotateRight = new StyleEntry
	{
		Class = "buttons_arrows-rotate-right",
	};
}
