/*
 * Holds nine style entries for a split panel: default-unset, the root, a child container, primary
 * and secondary containers, primary and secondary classes, and the hitboxes and hitbox classes.
 * Primary and PrimaryContainer carry different strings, primary and primary-container, and the
 * secondary pair differs in the same way.
 */
using UnityEngine;

public class Style_SplitPanel
{
	public static StyleEntry DefaultUnset = new StyleEntry
	{
		Class = "default-unset",
	};

	public static StyleEntry SplitPanelRoot = new StyleEntry
	{
		Class = "split-panel-root",
	};

	public static StyleEntry ChildContainer = new StyleEntry
	{
		Class = "child-container",
	};

	public static StyleEntry PrimaryContainer = new StyleEntry
	{
		Class = "primary-container",
	};

	public static StyleEntry SecondaryContainer = new StyleEntry
	{
		Class = "secondary-container",
	};

	public static StyleEntry Primary = new StyleEntry
	{
		Class = "primary",
	};

	public static StyleEntry Secondary = new StyleEntry
	{
		Class = "secondary",
	};

	public static StyleEntry Hitboxes = new StyleEntry
	{
		Class = "hitboxes",
	};

	public static StyleEntry Hitbox = new StyleEntry
	{
		Class = "hitbox",
	};
}
