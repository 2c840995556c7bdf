/*
 * Draws a feature's points as a LineRenderer line, taking its colour and base width from the
 * feature's stroke properties. BuildVisualization places each point relative to the feature's
 * center and densifies the line twice. It then starts ScaleByZoom, which keeps adjusting the width
 * from the active map's zoom level until the map or the renderer is gone. A LinePulseBase on the
 * same object, if present, is started once the positions are final.
 */
using System.Globalization;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Region.Component;
using _Absorber.Infrastructure.Maps.Region.Feature.Abstract;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    public class MapRegionLineVisualization : MapFeatureVisualization
    {
        [SerializeField] private LineRenderer lineRenderer;
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private float _initFactor = 0;
        private AnimationCurve _zoomCurve;


        public override void BuildVisualization()
        {
            // Tilting 90° about X moves the local XY plane, where LoadPoint places the points,
            // onto the parent's XZ plane.
            transform.localRotation = Quaternion.Euler(90,0,0);
            
            var randColor = 
                GetColorFromProperties("stroke", "stroke-opacity");

            var colors = new MaterialPropertyBlock();
            
            colors.SetColor(ColorId, randColor);
            
            lineRenderer.SetPropertyBlock(colors);

            lineRenderer.alignment = LineAlignment.TransformZ;

            if (feature.featureProperties.TryGetValue<string>("stroke-width", out var strokeWidth))
            {
                // Invariant culture makes "1.5" parse the same way under any locale, and the
                // parsed width is held between 0.0001 and 100.
                _initFactor = Mathf.Clamp(float.Parse(strokeWidth, CultureInfo.InvariantCulture), 0.0001f, 100);
            }
            else
            {
                _initFactor = 1;
            }
            
            // The width eases from ten times the factor at zoom 5 down to the factor at zoom 20;
            // with a stroke width of 2, that is 20 down to 2.
            _zoomCurve = AnimationCurve.EaseInOut(5, _initFactor*10, 20, _initFactor);

            lineRenderer.widthMultiplier = _zoomCurve.Evaluate(ActiveMap.ActiveMap.Current.GetZoomLevel());
            
            lineRenderer.positionCount = feature.featurePoints.Count;

            // Zero-filled positions are set first, and LoadPoint then overwrites each index.
            lineRenderer.SetPositions(new Vector3[feature.featurePoints.Count]);

            for (int i = 0; i < feature.featurePoints.Count; i++)
            {
                LoadPoint(feature.featurePoints[i], i);
            }

            SubdivideLine();
            SubdivideLine();
            
            ScaleByZoom().Forget();

            if (TryGetComponent<LinePulseBase>(out var linePulseComponent))
            {
                linePulseComponent.Init();
                linePulseComponent.isRunning = true;
            }

        }

        private void LoadPoint(Core.Maps.Locations.Location location, int index)
        {
            var dist = ConversionHelper.GetDistanceBetweenLocationsAsVector(feature.Center, location);
            lineRenderer.SetPosition(index, new Vector3((float) dist[0], (float)dist[1], 0));
        }

        private void SubdivideLine()
        {
            Vector3[] oldPositions = new Vector3[lineRenderer.positionCount];
            
            lineRenderer.GetPositions(oldPositions);

            var newPositions = SubdividePoints(oldPositions, false);

            lineRenderer.positionCount = newPositions.Length;
            
            lineRenderer.SetPositions(newPositions);
        }

        private async UniTaskVoid ScaleByZoom()
        {
            while (ActiveMap.ActiveMap.Current!= null && lineRenderer != null)
            {
                lineRenderer.widthMultiplier = _zoomCurve.Evaluate(ActiveMap.ActiveMap.Current.GetZoomLevel());
                // The width is re-evaluated every 1 to 4 frames, because the integer Random.Range
                // excludes its upper bound.
                await UniTask.DelayFrame(UnityEngine.Random.Range(1, 5));
            }
        }
    }
}
