/*
 * Holds three style entries for attribution: a root, an icon and a label. The root's string also
 * appears in Style_MapView.
 */
using UnityEngine;

public class Style_Attribution
{
	public static StyleEntry AttributionRoot = new StyleEntry
	{
		Class = "attribution-root",
	};

	public static StyleEntry Icon = new StyleEntry
	{
		Class = "icon",
	};

	public static StyleEntry Label = new StyleEntry
	{
		Class = "label",
	};
}
