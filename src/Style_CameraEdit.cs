/*
 * Holds a single shared style entry with the camera-edit-root class name.
 */
using UnityEngine;

public class Style_CameraEdit
{
	public static StyleEntry CameraEditRoot = new StyleEntry
	{
		Class = "camera-edit-root",
	};
}
