/*
 * Draws a line feature as a face-up LineRenderer whose points are the feature's locations, placed
 * relative to the feature's centre point. CreateVisualization sizes the renderer and fills its
 * points through RebuildVisualization. It then reads the points back to measure the line's length,
 * which goes into the material property block along with the colour and width. KillVisualization
 * empties the line by setting its point count to zero.
 */
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility;
using MathUtils = _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using NetTopologySuite.Features;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog]
    public class LineFeatureObjectVisualizer : FeatureObjectVisualizer
    {
        /// <summary>
        /// Shader property ids are looked up once and reused for every property block.
        /// </summary>
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int LengthId = Shader.PropertyToID("_TotalLength");
        private static readonly int ScaleId = Shader.PropertyToID("_LineScale");

        [SerializeField]
        private LineRenderer lineRenderer;

        private const float DefaultWidthMultiplier = 1f;

        protected override void CreateVisualization(IFeature feature)
        {
            lineRenderer.transform.localRotation = Quaternion.Euler(90, 0, 0); //Should be face-up
            Color mainColor = VisualizerProperties.StrokeProperty.Stroke;

            lineRenderer.alignment = LineAlignment.TransformZ;
            // The point count has to be set before RebuildVisualization, which loops over
            // positionCount. The zeroed positions set here are overwritten one by one.
            lineRenderer.positionCount = LocationPoints.Count;
            Vector3[] positions = new Vector3[LocationPoints.Count];
            lineRenderer.SetPositions(positions);
            // For example, a stroke width of 2 with a scale multiplier of 0.5 gives a width
            // multiplier of 1.
            float widthMultiplier = VisualizerProperties.StrokeProperty.StrokeWidth * VisualizerProperties.ScaleMultiplier * DefaultWidthMultiplier;
            lineRenderer.widthMultiplier = widthMultiplier;
            RebuildVisualization();

            // Names containing Arabic are replaced by the feature's English name.
            if (ContainsArabic(FeatureName))
                FeatureName = VisualizerProperties.NameProperty.NameEnglish;

            // Positions are read back after rebuilding, so the length is measured over the points
            // actually placed.
            lineRenderer.GetPositions(positions);
            float totalLength = CalculateTotalLength(positions);

            MatProperties.SetColor(ColorId, mainColor);
            MatProperties.SetFloat(LengthId, totalLength);
            MatProperties.SetFloat(ScaleId, widthMultiplier);
            lineRenderer.SetPropertyBlock(MatProperties);
        }

        public void RebuildVisualization()
        {
            // Renderer point i comes from LocationPoints[i], so positionCount must not exceed
            // LocationPoints.Count.
            for (int i = 0; i < lineRenderer.positionCount; i++)
                LoadPoint(LocationPoints[i], i);
        }

        protected override void KillVisualization()
        {
            lineRenderer.positionCount = 0;
        }

        private void LoadPoint(Location location, int index)
        {
            // The horizontal offset from CenterPoint gives x and y, while z carries the fixed
            // altitude offset rather than the location's own altitude.
            double[] localDist = MathUtils.ConversionHelper.GetDistanceBetweenLocationsAsVector(CenterPoint, location);
            lineRenderer.SetPosition(index, new Vector3((float)localDist[0], (float)localDist[1], VisualizerProperties.AltitudeOffsetMeters));
        }

        /// <summary>
        /// Calculates the total length of a line along its points; an empty array gives 0. Also
        /// used by LinePulse.
        /// </summary>
        public static float CalculateTotalLength(Vector3[] points)
        {
            // This adds up the length of each segment between consecutive points. Two points at
            // (3,4,0) and (0,0,0) give 5.
            float totalLength = 0f;
            for (int i = 1; i < points.Length; i++)
            {
                totalLength += Vector3.Distance(points[i - 1], points[i]);
            }
            return totalLength;
        }
    }
}
