/*
 * Holds three style entries for a section view: its root, title and content class names.
 */
using UnityEngine;

public class Style_SectionView
{
	public static StyleEntry SectionViewRoot = new StyleEntry
	{
		Class = "section-view-root",
	};

	public static StyleEntry Title = new StyleEntry
	{
		Class = "title",
	};

	public static StyleEntry Content = new StyleEntry
	{
		Class = "content",
	};
}
