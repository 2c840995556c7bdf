/*
 * Holds eight style entries for labels: default-unset, the label root, four heading levels from H1
 * to H4, plain and fine print. Each heading entry's Class is simply h1, h2, h3 or h4.
 */
using UnityEngine;

public class Style_Label
{
	public static StyleEntry DefaultUnset = new StyleEntry
	{
		Class = "default-unset",
	};

	public static StyleEntry LabelRoot = new StyleEntry
	{
		Class = "label-root",
	};

	public static StyleEntry H1 = new StyleEntry
	{
		Class = "h1",
	};

	public static StyleEntry H2 = new StyleEntry
	{
		Class = "h2",
	};

	public static StyleEntry H3 = new StyleEntry
	{
		Class = "h3",
	};

	public static StyleEntry H4 = new StyleEntry
	{
		Class = "h4",
	};

	public static StyleEntry Plain = new StyleEntry
	{
		Class = "plain",
	};

	public static StyleEntry FinePrint = new StyleEntry
	{
		Class = "fine-print",
	};
}
