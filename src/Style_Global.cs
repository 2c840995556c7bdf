/*
 * Holds two global style entries: fake-rtl and the unity-ui-document__root class name.
 */
using UnityEngine;

public class Style_Global
{
	public static StyleEntry FakeRtl = new StyleEntry
	{
		Class = "fake-rtl",
	};

	public static StyleEntry UnityUiDocument__root = new StyleEntry
	{
		Class = "unity-ui-document__root",
	};
}
