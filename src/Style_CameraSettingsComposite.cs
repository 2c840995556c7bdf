/*
 * Holds one shared style entry with the camera settings composite root class name.
 */
using UnityEngine;

public class Style_CameraSettingsComposite
{
	public static StyleEntry CameraSettingsCompositeRoot = new StyleEntry
	{
		Class = "camera-settings-composite-root",
	};
}
