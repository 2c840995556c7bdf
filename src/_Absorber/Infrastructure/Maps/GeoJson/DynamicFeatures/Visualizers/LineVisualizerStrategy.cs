using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.MathUtils;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;


namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers
{
    [AbsLog]
    public class LineVisualizerStrategy : BaseFeatureVisualizationStrategy
    {
        #region Variables

        [SerializeField]
        private LineRenderer lineRenderer;
        [SerializeField]
        private MeshCollider meshCollider;

        [SerializeField]
        private Texture2D dottedTexture;

        /// <summary>
        /// Resized only when the point count changes, to avoid a new array each update.
        /// </summary>
        private Vector3[] _linePoints = new Vector3[0];
        private Mesh _bakingMesh;
        
        /// <summary>
        /// Set by CalculateFeatureMidpoint and used later for the dash length passed to the shader.
        /// </summary>
        private float _totalLength;
        
        private const float BaseLineWidth = 5f;

        private const float ShaderLengthMultiplier = 0.25f; 
        
        #endregion

        #region Unity Callbacks

        public override void Awake()
        {
            base.Awake();
            _bakingMesh = new Mesh();
        }

        #endregion

        #region Actions

        protected override void UpdateVisualsInternal()
        {
            if (Feature is null)
            {
                return;
            }
            
            if (_linePoints.Length != Feature.Geometry.Positions.Length)
            {
                _linePoints = new Vector3[Feature.Geometry.Positions.Length];
                lineRenderer.positionCount = _linePoints.Length;
                lineRenderer.SetPositions(_linePoints);
            }
            
            float surfaceOffset = Feature.Geometry.SurfaceOffset;
            for (int i = 0; i < _linePoints.Length; i++)
            {
                LoadPoint(Feature.Geometry.Positions[i], i, surfaceOffset);
            }
            
            // Run some weird garbage code to sync the transforms between the LineRenderer Position and Transform.localPosition
            //(LineRenderer throws away local position data, this call brings the data back)
            lineRenderer.GetPositions(_linePoints);

            // Example: stroke width 2 gives 5 * 2 * 0.001 = 0.01.
            float width = BaseLineWidth * Feature.Properties.StrokeProperty.StrokeWidth * ScaleFactor;
            Color color = Feature.Properties.ColorProperty.Color1;
            if (!Feature.Properties.ColorProperty.Color1Used)
            {
                // Without a set color each update picks a new random color at 0.8 alpha.
                color = Random.ColorHSV();
                color.a = 0.8f;
            }

            // Reading material gives this renderer its own material instance, so color and dash
            // settings don't spill onto other lines.
            var material = lineRenderer.material;
            material.SetColor(ColorId, color);
            material.SetFloat(LengthId, _totalLength * ShaderLengthMultiplier * ScaleFactor);
            material.SetFloat(ScaleId, width);
            // 1 asks the shader to snap the line onto the surface when the geometry has no
            // altitude.
            material.SetFloat(SnapToSurfaceId, Feature.Geometry.HasAltitude ? 0 : 1);
            
            Texture2D? sketchDottedTexture = Feature.Properties.StrokeProperty.StrokeStyle == DynamicFillStyle.Solid ? null : dottedTexture;
            material.SetTexture(DetailMapId, sketchDottedTexture);

            lineRenderer.widthMultiplier = width;

            // A mesh is baked only for two or more points; otherwise the collider is cleared.
            if (Feature.Geometry.Positions.Length >= 2)
            {
                lineRenderer.BakeMesh(_bakingMesh, false);
                meshCollider.sharedMesh = _bakingMesh;
            }
            else
            {
                meshCollider.sharedMesh = null;
            }
        }

        protected override void CleanVisuals()
        {
            lineRenderer.positionCount = 0;
        }
        protected override void BuildVisuals()
        {
            if (Feature is null)
            {
                return;
            }
            
            // Lines are drawn vertically on the XY plane by default. The lines' vertices are then offset by distance (a 90 degree rotation).
            // The mouse is already rotated on the 90 degree axis so the line visuals would become skewed (95 degrees from vertical) without this reset.
            lineRenderer.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            
            // This just makes the geometry work out with a normal vector of 0,0,1, but we use an altered normal vector in mouse-space.
            lineRenderer.alignment = LineAlignment.TransformZ;
            
            // Reset the point count to the feature's most recent point count so we don't have any leftover trash (wrong point count from previous feature) from the pool being reused
            lineRenderer.positionCount = Feature.Geometry.Positions.Length;
            _linePoints = new Vector3[lineRenderer.positionCount];
            
            UpdateVisuals();
        }

        protected override NetworkLocation? CalculateFeatureMidpoint()
        {
            if (Feature is null)
            {
                return null;
            }

            int numPositions = Feature.Geometry.Positions.Length;
            switch (numPositions)
            {
                case 0:
                    return default;
                case 1:
                    return Feature.Geometry.Positions[0];
            }
            
            // One segment vector per adjacent pair of points, so n points give n - 1 segments.
            Vector3[] kernels = new Vector3[Feature.Geometry.Positions.Length - 1];
            float totalMagnitude = 0;
            NetworkLocation initialLocation = Feature.Geometry.Positions[0];
            for (int i = 1; i < Feature.Geometry.Positions.Length; i++)
            {
                NetworkLocation currentLocation = Feature.Geometry.Positions[i];
                kernels[i - 1] = ConversionHelper.GetDistanceBetweenLocationsAsVector3(initialLocation, currentLocation);
              
                totalMagnitude += kernels[i - 1].magnitude;
                initialLocation = currentLocation;
            }

            _totalLength = totalMagnitude;
            
            // Half the total length is the distance to walk along the line to reach its midpoint.
            totalMagnitude /= 2;

            // We don't want the magnitude we travel along the feature to be longer than, or the same as the overall length
            // We need to subtract from the total length instead.
            for (int i = 0; i < kernels.Length; i++)
            {
                float kernelMagnitude = kernels[i].magnitude;
                // Strictly less, so a midpoint that lands exactly at the end of a segment is
                // placed on that segment, not the next.
                if (kernelMagnitude < totalMagnitude)
                {
                    totalMagnitude -= kernelMagnitude;
                    continue;
                }

                Vector3 correctedPosition = kernels[i].normalized;
                correctedPosition *= totalMagnitude;

                // At this point totalMagnitude < kernelMagnitude with the direction the same, meaning this point is on the ray of the current kernel, and the ray has the correct direction to take (can be the magnitude too but not needed)
                return ConversionHelper.GetLocationFromOriginAndBearing(Feature.Geometry.Positions[i], correctedPosition);
            }

            // Reached only if rounding leaves some of the half length after the last segment.
            return default;
        }

        #endregion

        #region Utilities

        private void LoadPoint(NetworkLocation location, int index, float offset)
        {
            double[] locationOffset = CalculatePointOffset(FeatureLocation, location);

            if (!HasAlt)
            {
                // Without altitude points lie flat on the plane, and the surface offset alone sets
                // their depth.
                locationOffset[2] = 0;
            }

            // Inverse z becuase Unity's z axis is weird in this conext, we need a positive number to lower the position down the Z axis under the CoT plane
            lineRenderer.SetPosition(index, new Vector3((float)locationOffset[0] * ScaleFactor, (float)locationOffset[1] * ScaleFactor, -(float)(locationOffset[2] + offset) * ScaleFactor));
        }
        
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private static readonly int LengthId = Shader.PropertyToID("_TotalLength");
        
        private static readonly int ScaleId = Shader.PropertyToID("_LineScale");

        private static readonly int SnapToSurfaceId = Shader.PropertyToID("_SnapToSurface");

        private static readonly int DetailMapId = Shader.PropertyToID("_DetailMap");

        [NotNull]
        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<LineVisualizerStrategy>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<LineVisualizerStrategy>);
            }
        }
        #endregion
    }
}
