/*
 * Holds one style entry carrying the favorite-edit-root class name string.
 */
using UnityEngine;

public class Style_FavoriteEdit
{
	public static StyleEntry FavoriteEditRoot = new StyleEntry
	{
		Class = "favorite-edit-root",
	};
}
