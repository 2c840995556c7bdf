/*
 * Holds one style entry with the symbol-composite-root class name.
 */
using UnityEngine;

public class Style_SymbolComposite
{
	public static StyleEntry SymbolCompositeRoot = new StyleEntry
	{
		Class = "symbol-composite-root",
	};
}
