/*
 * Holds three style entries for an item list: its root, each item, and the active class.
 */
using UnityEngine;

public class Style_ItemList
{
	public static StyleEntry ItemListRoot = new StyleEntry
	{
		Class = "item-list-root",
	};

	public static StyleEntry Item = new StyleEntry
	{
		Class = "item",
	};

	public static StyleEntry Active = new StyleEntry
	{
		Class = "active",
	};
}
