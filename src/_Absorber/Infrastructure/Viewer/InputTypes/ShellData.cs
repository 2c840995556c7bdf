/*
 * Describes a box-shaped camera shell around the active map. The box is scaled by the map's
 * dimensions relative to its minimum dimensions, times the serialized size and height factors.
 * Static members give the shell's center and axes from the map's bounding collider and transform.
 * They fall back to the origin and the world axes outside play mode or when no valid map exists.
 * Size, TopPoint and CornerDistance build on these.
 */
using System;
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;

namespace _Absorber.Infrastructure.Viewer.InputTypes
{
	[Serializable]
	public class ShellData
	{
		[SerializeField] public float height;
		[SerializeField] public float size;

		public static Vector3 Center
		{
			get
			{
				if (ActiveMap.IsInvalid || !Application.isPlaying)
				{
					return Vector3.zero;
				}

				var boundingCollider = ActiveMap.Current.GetBoundingCollider();
				if (boundingCollider == null)
				{
					return Vector3.zero;
				}

				var bounds = boundingCollider.bounds;
				// Scaling by up keeps only the collider's height. A map at the origin with a
				// 10×2×10 collider gives a center of (0, 2.125, 0).
				return ActiveMap.Current.transform.position + Vector3.Scale(bounds.size, Vector3.up) + BaseBoardOffset;
			}
		}

		public static Vector3 Right => !Application.isPlaying || ActiveMap.IsInvalid ? Vector3.right : ActiveMap.Current.transform.right;
		public static Vector3 Up => !Application.isPlaying || ActiveMap.IsInvalid ? Vector3.up : ActiveMap.Current.transform.up;
		public static Vector3 Forward => !Application.isPlaying || ActiveMap.IsInvalid ? Vector3.forward : ActiveMap.Current.transform.forward;
		/// <summary>
		/// This offsets the center by the full Size.y, not half of it.
		/// </summary>
		public Vector3 TopPoint => Center + (Up * Size.y);
		public Vector3 Size
		{
			get
			{
				var dimensions = RelativeMapDimensions;
				var max = Mathf.Max(dimensions.x, dimensions.y);

				// The height uses the larger relative dimension. For dimensions (2, 1), size 3 and
				// height 4, the result is (6, 8, 3).
				return new Vector3(size * dimensions.x, height * max, size * dimensions.y);
			}
		}
		public static Vector2 RelativeMapDimensions
		{
			get
			{
				// Outside play mode the fixed values give relative dimensions of 1/0.8 = 1.25 on
				// both axes.
				var minMapDimensions = Application.isPlaying
					? ActiveMap.Current.GetMinMapDimensions()
					: Vector2.one * 0.8f;

				var mapDimensions = Application.isPlaying
					? ActiveMap.Current.GetMapDimensions()
					: Vector2.one;

				return new Vector2(mapDimensions.x / minMapDimensions.x, mapDimensions.y / minMapDimensions.y);
			}
		}
		/// <summary>
		/// This is the smallest extent of the shell on any axis.
		/// </summary>
		public float CornerDistance => Mathf.Min(Size.x, Size.y, Size.z);

		private static readonly Vector3 BaseBoardOffset = new(0f, 0.125f, 0f);
	}
}
