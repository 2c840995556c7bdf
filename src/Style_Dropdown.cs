/*
 * Holds a single style entry whose Class is the dropdown-root name.
 */
using UnityEngine;

public class Style_Dropdown
{
	public static StyleEntry DropdownRoot = new StyleEntry
	{
		Class = "dropdown-root",
	};
}
