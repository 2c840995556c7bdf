/*
 * Holds four style entries for the sidebar: its root, a split panel root, a section view root and
 * the sections split panel class.
 */
using UnityEngine;

public class Style_Sidebar
{
	public static StyleEntry SidebarRoot = new StyleEntry
	{
		Class = "sidebar-root",
	};

	public static StyleEntry SplitPanelRoot = new StyleEntry
	{
		Class = "split-panel-root",
	};

	public static StyleEntry SectionViewRoot = new StyleEntry
	{
		Class = "section-view-root",
	};

	public static StyleEntry SectionsSplitPanel = new StyleEntry
	{
		Class = "sections-split-panel",
	};
}
