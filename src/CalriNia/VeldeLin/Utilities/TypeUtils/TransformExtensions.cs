/*
 * Transform helpers: ScaleAround rescales an object while keeping a world-space point fixed, and
 * GetOrientation maps an axis choice to the rotation that turns that axis onto world up.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
	/// <summary>
	/// Offers some useful extension methods for Unity's <see cref="Transform"/> class
	/// </summary>
	public static class TransformExtensions
	{
		public static void ScaleAround(this Transform transform, Vector3 pivot, Vector3 newScale)
		{
			Vector3 localPosition = transform.localPosition;
			// The pivot is expressed in the same space as localPosition; without a parent both are
			// world space.
			Vector3 localPivot = (transform.parent ? transform.parent.InverseTransformPoint(pivot) : pivot);

			Vector3 pivotToPosition = localPosition - localPivot; // diff from object pivot to desired pivot/origin

			// Only the x components are compared, so the scale is treated as uniform. Example:
			// localPosition (2,0,0), pivot at origin, x scale 1 to 2 gives relative 2 and final
			// position (4,0,0).
			float relativeScale = newScale.x / transform.localScale.x; // relative scale factor

			// calc final position post-scale
			Vector3 finalPosition = localPivot + pivotToPosition * relativeScale;
			// finally, actually perform the scale/translation
			newScale.FixNaNToZero();
			transform.localScale = newScale;
			finalPosition.FixNaNToZero();
			transform.localPosition = finalPosition;
		}

		public static Quaternion GetOrientation(this UpVector upvector)
		{
			Quaternion orientation;
			switch (upvector)
			{
				case UpVector.X:
					orientation = Quaternion.FromToRotation(Vector3.right, Vector3.up);

					break;
				case UpVector.Y:
					orientation = Quaternion.identity;

					break;
				case UpVector.Z:
					orientation = Quaternion.FromToRotation(Vector3.forward, Vector3.up);

					break;
				case UpVector.NX:
					orientation = Quaternion.FromToRotation(Vector3.right, Vector3.down);

					break;
				case UpVector.NY:
					orientation = Quaternion.FromToRotation(Vector3.up, Vector3.down);

					break;
				case UpVector.NZ:
					orientation = Quaternion.FromToRotation(Vector3.forward, Vector3.down);

					break;
				// Any unlisted value logs an error and falls back to no rotation.
				default:
					orientation = Quaternion.identity;
					Debug.LogError("Unassignable UpVector from settings");

					break;
			}

			return orientation;
		}
	}
}
