/*
 * Holds two style entries whose Class strings are rtl and ltr.
 */
using UnityEngine;

public class Style_Variables
{
	public static StyleEntry Rtl = new StyleEntry
	{
		Class = "rtl",
	};

	public static StyleEntry Ltr = new StyleEntry
	{
		Class = "ltr",
	};
}
