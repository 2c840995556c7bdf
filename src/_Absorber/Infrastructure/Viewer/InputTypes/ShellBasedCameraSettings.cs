/*
 * Holds tuning values for a shell-based camera: the field of view, the inner and outer shells, the
 * pitch angles, several speeds, the orthographic size limits and the transition time. The
 * constructor fills defaults, but the shells and zoom ranges stay null until serialized data
 * supplies them. ZoomAmount maps the active map's current zoom level to a camera zoom amount
 * through the ordered range list. PerspectiveOnlyLayerMask turns the configured layer name into a
 * layer number.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;

namespace _Absorber.Infrastructure.Viewer.InputTypes
{
	[System.Serializable]
	public record struct ShellBasedCameraSettings
	{
		private const string DefaultPerspectiveLayer = "ShowOccluded";

		[SerializeField] [Range(20f, 90f)] public float cameraFoV;
		[SerializeField] public string perspectiveOnlyLayerName;
		[SerializeField] public ShellData innerShell;
		[SerializeField] public ShellData outerShell;
		[SerializeField] public float rotationSpeed;
		[SerializeField] [Range(1f, 90f)] public float orthographicAngle;
		[SerializeField] [Range(1f, 90f)] public float minimalAngle;
		[SerializeField] [Range(1f, 90f)] public float maximalAngle;
		[SerializeField] public float mapZoomSpeed;
		[SerializeField] public float mapLerpFactor;
		[SerializeField] public float positionZoomSpeed;
		[SerializeField] public float minOrthographicSize;
		[SerializeField] public float maxOrthographicSize;
		[SerializeField] [Range(0.1f, 10f)] public float focusSpeed;
		[SerializeField] [Range(1f, 100f)] public float modeTransitionDuration;
		[SerializeField] private List<ZoomAmountRange> zoomRanges;

		public readonly float ZoomAmount
		{
			get
			{
				var currentZoom = ActiveMap.Current.GetZoomLevel();

				// The first range in list order whose maxRange, plus epsilon, exceeds the zoom
				// wins, and minRange is not consulted. With ranges {max 5 → 1, max 10 → 2}, a zoom
				// of 7 gives 2, and a zoom of 12 matches nothing and falls back to 1.
				foreach (var zoomRange in zoomRanges.Where(zoomRange => currentZoom < zoomRange.maxRange + Mathf.Epsilon))
				{
					return zoomRange.zoomAmount;
				}

				// The fallback indexes the list, so at least one range has to be serialized.
				return zoomRanges[0].zoomAmount;
			}
		}

		/// <summary>
		/// NameToLayer returns the layer index, or -1 when no layer has that name.
		/// </summary>
		public readonly int PerspectiveOnlyLayerMask => LayerMask.NameToLayer(perspectiveOnlyLayerName);

		/// <summary>
		/// A parameterless struct constructor applies these defaults only through new(). A
		/// default(ShellBasedCameraSettings) value has all fields zero or null.
		/// </summary>
		public ShellBasedCameraSettings()
		{
			cameraFoV = 60f;
			perspectiveOnlyLayerName = DefaultPerspectiveLayer;
			innerShell = null;
			outerShell = null;
			rotationSpeed = 0.1f;
			orthographicAngle = 5f;
			minimalAngle = 10f;
			maximalAngle = 89.5f;
			mapZoomSpeed = 2f;
			mapLerpFactor = 0.5f;
			positionZoomSpeed = 2f;
			minOrthographicSize = 0.4f;
			maxOrthographicSize = 1f;
			focusSpeed = 2f;
			modeTransitionDuration = 2f;
			zoomRanges = null;
		}

		[System.Serializable]
		private class ZoomAmountRange
		{
			public float minRange;
			public float maxRange;
			public float zoomAmount;
		}
	}
}
