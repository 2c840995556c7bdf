/*
 * Scales a target transform in x and y from a sampled curve indexed by the active map's zoom
 * level.
 */
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class MeasurementTapeLineScaleToZoom : MonoBehaviour
    {
        [SerializeField] private Transform target;
        [SerializeField] private ScaleToZoomCurves scaleToZoom;
        [SerializeField] private int index;
        [SerializeField] private float minScale = 0.1f;
        [SerializeField] private float maxScale = 1.0f;
        [SerializeField] private float[] curveValues;
        
        private void Awake()
        {
            // The curve is sampled once here, so later changes to scaleToZoom or index are not
            // picked up.
            curveValues = scaleToZoom.GetSampledCurve(index);
        }

        private void Update()
        {
            // Zoom 0 to 20 maps to 0 to 255. Zoom 10 gives 127.5, which the cast truncates to
            // index 127.
            var  mapZoom = (ActiveMap.Current.GetZoomLevel()/20f) * 255;
            float scale = curveValues[(int)(mapZoom)];
            scale = Mathf.Clamp(scale, minScale, maxScale);
            Vector3 newScale = Vector3.one * scale;
            // Z is kept at 1; only x and y follow the curve.
            target.localScale = new Vector3(newScale.x, newScale.y, 1);
        }
    }
}
