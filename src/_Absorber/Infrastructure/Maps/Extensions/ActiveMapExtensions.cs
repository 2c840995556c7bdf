using System;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Extensions.Locations;
using _Absorber.Infrastructure.Maps.CameraControllers;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Extensions
{
	/// <summary>
	/// Extension helpers that convert between longitude/latitude, Mercator coordinates and world
	/// space for the map, and sample the rendered terrain heights held by CamHeightData.
	/// </summary>
	public static class ActiveMapExtensions
	{
		private static Camera _camera;
		/// <summary>
		/// Caches Camera.main on first use; the Unity null check also refetches it after the cached
		/// camera is destroyed.
		/// </summary>
		private static Camera MainCamera
		{
			get
			{
				if (_camera == null)
				{
					_camera = Camera.main;
				}
				return _camera;
			}
		}

		#region Geospatial Extensions

		/// <summary>
		/// Used to turn Mercator units into ground meters: one full Mercator edge spans this many
		/// meters at the equator.
		/// </summary>
		private const double EquatorialCircumferenceInWgs84Meters = 40075016.68557849; // equatorial circumference in meters

		public static float GetSeaLevelOffsetAtLocation(this Core.Maps.Absorber.AbsorberMap map, Vector2 lnglat)
			=> map.GetSeaLevelOffsetAtLocation(lnglat);

		/// <summary>
		/// Snaps loc onto the sampled surface. Returns false and leaves loc unchanged when the
		/// point lies outside the depth camera's box, since no height is sampled there.
		/// </summary>
		public static bool TryGetSurfaceLocationAtLocation(this Core.Maps.Absorber.AbsorberMap map, ref NetworkLocation loc)
		{
			var worldPoint = map.TransformLatLonAltToWorldPoint((LatLonAlt)loc);

			if (!ScriptableObjectSingleton<CamHeightData>.Instance.IsPositionInBox(worldPoint))
				return false;

			var altPoint = ScriptableObjectSingleton<CamHeightData>.Instance.WorldPosToAltPos(worldPoint);
			loc = (NetworkLocation)map.TransformWorldPointToLatLonAlt(altPoint);
			return true;
		}

		public static bool IsInBounds(this Core.Maps.Absorber.AbsorberMap map, Vector3 position)
			=> ScriptableObjectSingleton<CamHeightData>.Instance.IsPositionInBox(position);

		public static Vector3 GetCenterWorldPoint(this Core.Maps.Absorber.AbsorberMap map) => map.GetMapCenterWorldPoint();

		/// <summary>
		/// Shorthand for the map's <seealso cref="Core.Maps.Absorber.AbsorberMap.GetWorldPositionWithElevation(Vector2)"/>
		/// Converts lnglat to a position in world space.
		/// </summary>
		public static Vector3 MapCoordinatesToWorldSpace(this Core.Maps.Absorber.AbsorberMap map, Vector2 longlat)
			=> map.GetWorldPositionWithElevation(longlat);

		/// <summary>
		/// Asks the map for the best elevation scale over its current corner coordinates.
		/// </summary>
		public static float GetScale(this Core.Maps.Absorber.AbsorberMap map)
		{
			var topLeft = map.GetTopLeftCoordinates();
			var bottomRight = map.GetBottomRightCoordinates();

			return map.GetBestElevationYScale(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
		}

		/// <summary>
		/// Shorthand for the map's <seealso cref="Core.Maps.Absorber.AbsorberMap.GetCoordsByWorldPosition"/>
		/// Converts a position in world space to lnglat.
		/// </summary>
		public static Vector2 WorldSpaceToMapCoordinates(this Core.Maps.Absorber.AbsorberMap map, Vector3 position)
			=> map.GetCoordsByWorldPosition(position);

		public static Vector4 WorldSpaceToMapCoordinatesWithAlt(this Core.Maps.Absorber.AbsorberMap map, Vector3 position)
			=> map.GetCoordsByWorldPositionWithAlt(position);

		public static double ComputeUnityToMapScaleRatio(this Core.Maps.Absorber.AbsorberMap map, NetworkLocation referenceLocation)
			=> ComputeUnityToMapScaleRatio(map, new LatLon(referenceLocation.Latitude, referenceLocation.Longitude));

		/// <summary>
		/// Computes the conversion ratio from Unity units to map' units (mercator meters).
		/// </summary>
		/// <param name="map">The Map object.</param>
		/// <param name="referenceLocation">Reference location when converting from Unity units into geographic distance.</param>
		public static double ComputeUnityToMapScaleRatio(this Core.Maps.Absorber.AbsorberMap map, LatLon referenceLocation)
		{
			var metersPerTileUnit = map.transform.localScale.x;
			// Despite the name, this is the map's width in Unity units. At zoom 15 with detail 13
			// and a local scale of 1 it is 2^2 * 1 = 4.
			var tilesPerEdge = Math.Pow(2, map.GetZoomLevel() - map.GetMapDetail()) * metersPerTileUnit;

			// Scales by cos(latitude) so the ratio gives ground meters at the reference latitude.
			// For a map width of 4 at the equator that is about 10,018,754 meters per unit, and
			// about half that at latitude 60.
			return EquatorialCircumferenceInWgs84Meters * Math.Cos(referenceLocation.LatitudeInRadians) /
			       tilesPerEdge;
		}

		public static MercatorCoordinate TransformLocalDirectionToMercator(this Core.Maps.Absorber.AbsorberMap map, Vector3 directionInLocalSpace, double zoomLevel)
		{
			var tilesPerEdge = Math.Pow(2, zoomLevel - map.GetMapDetail());
			// Local x and z map to Mercator X and Y; the height component is dropped.
			return new MercatorCoordinate(directionInLocalSpace.x, directionInLocalSpace.z) /
			       tilesPerEdge;
		}

		public static MercatorCoordinate TransformLocalDirectionToMercator(this Core.Maps.Absorber.AbsorberMap map, Vector3 directionInLocalSpace)
			=> map.TransformLocalDirectionToMercator(directionInLocalSpace, map.GetZoomLevel());

		public static MercatorCoordinate TransformLocalPointToMercator(this Core.Maps.Absorber.AbsorberMap map, Vector3 pointInLocalSpace)
		{
			var mercatorDirection = map.TransformLocalDirectionToMercator(pointInLocalSpace);
			// Local points are measured from the map centre, so the centre's Mercator coordinate
			// is added back.
			return map.GetMapCenterLatLong().LocationToGeoLatLon().ToMercatorCoordinate() + mercatorDirection;
		}

		/// <summary>
		/// Transforms a point from the map's local space to a geospatial location.
		/// </summary>
		/// <param name="mapRenderer">Reference map.</param>
		/// <param name="pointInLocalSpace">Point in local space.</param>
		/// <param name="altitudeInMeters">Altitude in geographic meters.</param>
		/// <param name="mercatorScale">
		/// <para>
		/// Conversion ratio from Earth distance in meters to Mercator distance in meters.
		/// A Mercator distance of X meters corresponding to a ground distance of
		/// mercatorScale * X meters.
		/// </para>
		///
		/// <para>
		/// Conversely, a distance of X meters on the ground corresponds to a Mercator distance of
		/// (1/X) * mercatorScale.
		/// </para>
		/// </param>
		/// <returns>
		/// A <seealso cref="MercatorCoordinate"/>.
		/// </returns>
		public static MercatorCoordinate TransformLocalPointToMercatorWithAltitude(this Core.Maps.Absorber.AbsorberMap mapRenderer, Vector3 pointInLocalSpace, out double altitudeInMeters, out double mercatorScale)
		{
			var resultMercator = mapRenderer.TransformLocalPointToMercator(pointInLocalSpace);

			mercatorScale = MercatorScale.AtMercatorLatitude(resultMercator.Y);
			var tilesPerEdge = Math.Pow(2, mapRenderer.GetZoomLevel() - mapRenderer.GetMapDetail());
			// Meters per local unit of height at this latitude, with the map's elevation scale
			// divided out. It is the inverse of the scaling in
			// TransformMercatorWithAltitudeToLocalPoint, so the two round-trip.
			var conversionRatio = EquatorialCircumferenceInWgs84Meters / tilesPerEdge / mercatorScale /
			                      mapRenderer.ElevationScale;
			// Height is taken above LocalMapBaseHeight, and ElevationBaseline is added back to
			// give absolute meters.
			altitudeInMeters = ((pointInLocalSpace.y - mapRenderer.LocalMapBaseHeight) * conversionRatio) +
			                   mapRenderer.ElevationBaseline;
			return resultMercator;
		}

		/// <summary>
		/// Transforms a point from world space to a geospatial location.
		/// </summary>
		/// <param name="map">Reference map.</param>
		/// <param name="pointInWorldSpace">Point in world space.</param>
		/// <returns>A LatLonAlt.</returns>
		public static LatLonAlt TransformWorldPointToLatLonAlt(this Core.Maps.Absorber.AbsorberMap map, Vector3 pointInWorldSpace)
		{
			var pointInLocalSpace = map.transform.InverseTransformPoint(pointInWorldSpace);
			var mercator = map.TransformLocalPointToMercatorWithAltitude(pointInLocalSpace, out var altMeters, out _);
			return new LatLonAlt(mercator.ToLatLon(), altMeters);
		}

		/// <summary>
		/// Transforms a point in Mercator coordinates with Altitude to the map renderer's local point.
		/// </summary>
		/// <param name="map">The map.</param>
		/// <param name="mercatorCoordinate">Point in local Mercator space.</param>
		/// <param name="altitudeInMeters">Distance above sea level, in ground meters.</param>
		/// <returns><see cref="Vector3"/> in the map renderer's local space.</returns>
		public static Vector3 TransformMercatorWithAltitudeToLocalPoint(this Core.Maps.Absorber.AbsorberMap map, in MercatorCoordinate mercatorCoordinate, double altitudeInMeters)
		{
			// Converts to an offset from the map centre, which is the origin of local space.
			var relativeMercatorCoordinate =
				mercatorCoordinate - map.GetMapCenterLatLong().LocationToGeoLatLon().ToMercatorCoordinate();
			var tilesPerEdge = Math.Pow(2, map.GetZoomLevel() - map.GetMapDetail());
			var globalCoordUnity = tilesPerEdge * relativeMercatorCoordinate; // unity units

			// The elevaton is currently in meters, so we need to divide it by unit size of the map renderer.
			var elevationMeters = altitudeInMeters - map.ElevationBaseline;
			var elevationMercator =
				MercatorScale.AtMercatorLatitude(mercatorCoordinate.Y); // scale factor from ground meters to mercator meters.
			var scalingFactor = map.ElevationScale * elevationMeters * elevationMercator *
			                    (tilesPerEdge / EquatorialCircumferenceInWgs84Meters);
			// Keep this order: the offset is added after scaling so the baseline altitude lands
			// exactly on LocalMapBaseHeight.
			scalingFactor += map.LocalMapBaseHeight;

			return new Vector3((float)globalCoordUnity.X, (float)scalingFactor, (float)globalCoordUnity.Y);
		}

		/// <summary>
		/// Transforms a latitude and longitude coordinate to a local point in the map renderer.
		/// </summary>
		/// <param name="map">The renderer.</param>
		/// <param name="location">Lat, long, and altitude in meters.</param>
		public static Vector3 TransformLatLonAltToLocalPoint(this Core.Maps.Absorber.AbsorberMap map, LatLonAlt location)
		{
			var mercator = location.LatLon.ToMercatorCoordinate();
			return map.TransformMercatorWithAltitudeToLocalPoint(mercator, location.AltitudeInMeters);
		}

		/// <summary>
		/// Transforms a latitude and longitude coordinate to a world point.
		/// </summary>
		/// <param name="map">The renderer.</param>
		/// <param name="location">Lat, long, and altitude in meters.</param>
		public static Vector3 TransformLatLonAltToWorldPoint(this Core.Maps.Absorber.AbsorberMap map, LatLonAlt location)
		{
			var localPoint = map.TransformLatLonAltToLocalPoint(location);
			return map.transform.TransformPoint(localPoint);
		}

		#endregion

		/// <summary>
		/// Same as TryGetSurfaceLocationAtLocation without the result; locations outside the
		/// sampled box are left as they were.
		/// </summary>
		public static void TransformLocationToSurfaceLocation(this Core.Maps.Absorber.AbsorberMap map, ref NetworkLocation loc)
		{
			var worldPoint = map.TransformLatLonAltToWorldPoint((LatLonAlt)loc);
			if (!ScriptableObjectSingleton<CamHeightData>.Instance.IsPositionInBox(worldPoint))
				return;

			var altPoint = ScriptableObjectSingleton<CamHeightData>.Instance.WorldPosToAltPos(worldPoint);
			loc = (NetworkLocation)map.TransformWorldPointToLatLonAlt(altPoint);
		}

		/// <summary>
		/// Computes the location offset by a distance and optional rotation of a vector from the supplied location towards the center of the map.
		/// </summary>
		/// <param name="map">The Map object.</param>
		/// <param name="location">The location to start the computation from.</param>
		/// <param name="distanceInCm">The distance in <i>Centimeters</i> to move towards the center of the Map.</param>
		/// <param name="rotateBy">Degrees to rotate the vector before offsetting it towards the center.</param>
		public static NetworkLocation GetOffsetTowardsCenter(this Core.Maps.Absorber.AbsorberMap map, NetworkLocation location, float distanceInCm, float rotateBy = 0f)
		{
			var locPosition = map.TransformLatLonAltToWorldPoint((LatLonAlt)location);
			var mapCenter = map.transform.position;
			var vectorTowardsCenterOfMap = mapCenter - locPosition;

			// With y zeroed, a location directly above or below the centre gives a zero vector;
			// normalizing that yields zero, so no offset is applied.
			vectorTowardsCenterOfMap.y = 0; // lock to the xz plane.
			vectorTowardsCenterOfMap = Quaternion.Euler(0, rotateBy, 0) * vectorTowardsCenterOfMap.normalized;

			// Moves one world unit per centimeter, so the centimeter naming holds only when the
			// world is scaled that way.
			var offsetLocPosition = locPosition + (vectorTowardsCenterOfMap * distanceInCm);

			return (NetworkLocation)(map.TransformWorldPointToLatLonAlt(offsetLocPosition));
		}


		/// <summary>
		/// Both fields are null when nothing was hit. Only surface is set when the fallback plane
		/// was hit.
		/// </summary>
		public readonly record struct MapRaycastResult(Vector3? surface, NetworkLocation? location);



		public static MapRaycastResult RaycastMapFromScreenPoint(this Core.Maps.Absorber.AbsorberMap map, Vector2 screenPoint)
		{
			// Without primary canvas raycaster data the screen point cannot be mapped, so an empty
			// result is returned.
			if (Core.Utility.MathUtils.CanvasToTextureRaycasterData.PrimaryData == null)
				return default;

			var canvasPoint = Core.Utility.MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(screenPoint);

			return map.RaycastMapFromCanvasPoint(canvasPoint);
		}

		/// <summary>
		/// Raycast from a point on the canvas into the map.
		/// </summary>
		/// <param name="map">The Map object.</param>
		/// <param name="canvasPoint">An area on the canvas. The canvas this is coming from is the 2D screen overlay.</param>
		public static MapRaycastResult RaycastMapFromCanvasPoint(this Core.Maps.Absorber.AbsorberMap map, Vector2 canvasPoint)
		{
			var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();
			var cam = ActiveMapExtensions.MainCamera;
			var rayResult = new MapRaycastResult();
			try
			{
				// try raymarching to find bottom of canvasPoint.
				// We can take advantage of this for carets
				if (!camHeightData.RaymarchToCamHeight(cam.ScreenPointToRay(canvasPoint), out var carPosition, out var hitDistance))
				{
					var plane = new Plane(Vector3.up, map.transform.position);
					var ray = cam.ScreenPointToRay(canvasPoint);
					// Rays that are parallel to the plane or point away from it miss, and an empty
					// result is returned.
					if (!plane.Raycast(ray, out var rayHitDistance))
					{
						return new MapRaycastResult();
					}

					return new MapRaycastResult()
					{
						surface = ray.origin + (ray.direction * rayHitDistance),
						location = null
					};
				}

				if (cam.orthographic)
				{
					// For an orthographic camera, the raymarched point is snapped again to the
					// sampled altitude at that position.
					carPosition = camHeightData.WorldPosToAltPos(carPosition);
				}

				var loc = map.TransformWorldPointToLatLonAlt(carPosition);

				rayResult = new MapRaycastResult()
				{
					surface = carPosition,
					location = new NetworkLocation()
					{
						Altitude = (float)loc.AltitudeInMeters,
						Latitude = loc.LatitudeInDegrees,
						Longitude = loc.LongitudeInDegrees
					}
				};
			}
			catch
			{
				// ignored
			}

			return rayResult;
		}
	}
}
