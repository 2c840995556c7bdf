/*
 * Holds a single shared style entry for the coordinates feedback root class name.
 */
using UnityEngine;

public class Style_CoordinatesFeedback
{
	public static StyleEntry CoordinatesFeedbackRoot = new StyleEntry
	{
		Class = "coordinates-feedback-root",
	};
}
