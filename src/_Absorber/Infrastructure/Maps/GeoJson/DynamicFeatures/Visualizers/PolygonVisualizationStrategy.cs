/*
 * Draws a polygon feature as an extruded mesh. Each update turns the feature's geographic
 * positions into local points scaled by ScaleFactor and raises a height transform by the surface
 * offset. It then builds one mesh shared by the filter and the collider, and sets the material
 * colour and a snap-to-surface flag. CleanVisuals destroys that shared mesh, and BuildVisuals
 * simply reruns the update. For polygons with enough positions, the midpoint is a polylabel point
 * rather than the base calculation.
 */
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Utility.MeshUtils;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;
namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers {
  [AbsLog]
  public class PolygonVisualizationStrategy : BaseFeatureVisualizationStrategy {
    
    #region Fields
    
    private static readonly int ColorId = Shader.PropertyToID("_Color");
    private static readonly int SnapToSurfaceId = Shader.PropertyToID("_SnapToSurface");
    [SerializeField] private MeshFilter filter;
    [SerializeField] private MeshRenderer meshRenderer;
    [SerializeField] private MeshCollider meshCollider;
    [SerializeField] private Transform heightOffsetTransform;
    private const float DefaultExtrude = 0.1f;
    private const float SemiAlpha = 0.8f;
    private const double LabelPrecision = 1e-6;
    private const int MinVertForConvex = 5;

    #endregion

    #region Public Methods

    protected override void UpdateVisualsInternal() {
      if (Feature is not { } || Feature.Geometry.Positions.Length == 0) {
        return;
      }

      var firstLoc = Feature.Geometry.Positions[0];
      var lastLoc = Feature.Geometry.Positions[Feature.Geometry.Positions.Length - 1];

      // When the ring is closed (first position equals last), the repeated closing point is
      // dropped. A closed square given as 5 positions becomes 4 points.
      var hasUniquePointCount = firstLoc.Equals(lastLoc) ? -1 : 0;
      var points = new Vector3[Feature.Geometry.Positions.Length + hasUniquePointCount];
      var offset = Feature.Geometry.SurfaceOffset;
      heightOffsetTransform.transform.localPosition = Vector3.up * (offset * ScaleFactor);
      for (var i = 0; i < points.Length; i++) {
        points[i] = GetLocalPoint(Feature.Geometry.Positions[i], offset);
      }

      // The test uses the raw position count, so a closed triangle (4 positions) still gets a
      // mesh. Two or fewer positions clear both mesh slots.
      if (Feature.Geometry.Positions.Length <= 2) {
        filter.sharedMesh = null;
        meshCollider.sharedMesh = null;
        return;
      }

      // create a mesh for the polygon
      var mesh = MeshGenerationHelper.PolyLineToPolyMesh(points, DefaultExtrude, HasAlt);
      // assign the mesh to both the filter and the collider
      filter.sharedMesh = mesh;
      // Filter and collider hold the same mesh object, so destroying it in CleanVisuals releases
      // it for both.
      meshCollider.sharedMesh = mesh;

      // get a color for this feature, just use the color if it defines one, use random otherwise
      var color = Feature.Properties.ColorProperty.Color1;
      // The fallback colour is drawn again on every update, so a feature without its own colour
      // changes colour each time it is refreshed.
      if (!Feature.Properties.ColorProperty.Color1Used) {
        color = Random.ColorHSV();
        color.a = SemiAlpha; // these are visual only, so semi transparent is fine
      }

      // set the shader parameters
      meshRenderer.material.SetColor(ColorId, color);
      // A value of 1 tells the shader to snap to the surface, which is used only when the geometry
      // has no altitude.
      meshRenderer.material.SetFloat(SnapToSurfaceId, Feature.Geometry.HasAltitude ? 0 : 1);
    }

    protected override void CleanVisuals() {
      Destroy(filter.sharedMesh);
      filter.sharedMesh = null;
      meshCollider.sharedMesh = null;
    }

    protected override void BuildVisuals() {
      UpdateVisuals();
    }

    #endregion

    #region Private Methods

    protected override NetworkLocation? CalculateFeatureMidpoint() {
      if (Feature is null) {
        return null;
      }

      // Fewer than five positions, counting a repeated closing point, covers a closed
      // quadrilateral or less. These fall back to the base midpoint.
      if (Feature.Geometry.Positions.Length < MinVertForConvex) {
        return base.CalculateFeatureMidpoint();
      }

      var outerPolyBoundary = new List<double[]>();
      var altAverage = 0f;
      for (var i = 0; i < Feature.Geometry.Positions.Length; i++) {
        var point = Feature.Geometry.Positions[i];
        // Entries are ordered latitude first, so center[0] is read back as latitude and center[1]
        // as longitude.
        outerPolyBoundary.Add(new[] { point.Latitude, point.Longitude });
        altAverage += point.Altitude;
      }

      // The average includes the repeated closing point when the ring is closed, which weights
      // that vertex twice.
      altAverage /= Feature.Geometry.Positions.Length;

      var center = PolygonUtils.PolyLabel(new List<List<double[]>> { outerPolyBoundary }, LabelPrecision);

      return new NetworkLocation {
        Latitude = center[0], Longitude = center[1], Altitude = altAverage,
      };
    }
    
    private Vector3 GetLocalPoint(NetworkLocation location, float offset) {
      var offsetVector = CalculatePointOffset(FeatureLocation, location);
      // The third offset component becomes Unity's up axis (plus the surface offset), and the
      // second becomes Z. The whole vector is then scaled.
      return new Vector3((float)offsetVector[0], (float)(offsetVector[2] + offset), (float)offsetVector[1]) * ScaleFactor;
    }

    #endregion
  }
}
