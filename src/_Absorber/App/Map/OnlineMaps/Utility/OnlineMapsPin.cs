/*
 * Exposes an OnlineMaps 3D marker through the shared map-pin API, translating location, altitude,
 * altitude reference, scale mode and boundary checks into marker fields. Before Init binds the
 * marker, every setter does nothing and the getters return defaults (0, Relative, false). Each
 * setter that runs calls the marker's Update so the change takes effect.
 */
using System;
using _Absorber.Core.Maps.Pins.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLog = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.App.Map.OnlineMaps.Utility
{
    /// <summary>
    /// Reference of a map pin in an OnlineMap.
    /// </summary>
    [AbsLog]
    public class OnlineMapsPin : AbsorberMapPinBase
    {
        private OnlineMapsMarker3D _marker;

        #region ABSORBER MAP PIN BASE IMPLEMENTATION

        /// <summary>
        /// Set by Init; nothing here sets it back to false.
        /// </summary>
        public override bool HasBeenFullyPositioned { get; protected set; }

        public override double Altitude
        {
            // The marker stores altitude as a float, so a double passed to the setter loses
            // precision.
            get => _marker?.altitude ?? 0;
            set
            {
                if (_marker == null) return;
                _marker.altitude = (float)value;
                _marker.Update();
            }
        }

        public override Microsoft.Geospatial.LatLon Location
        {
            // The marker keeps longitude in x and latitude in y; e.g. a position of (20, 10) reads
            // back as latitude 10, longitude 20.
            get => new(_marker?.position.y ?? 0, _marker?.position.x ?? 0);
            set => SetLoc(value);
        }

        public override Microsoft.Geospatial.AltitudeReference AltitudeReference
        {
            // Any other altitude type, and an unbound marker, read back as Relative.
            get => _marker?.altitudeType == OnlineMapsAltitudeType.absolute
                ? Microsoft.Geospatial.AltitudeReference.Absolute
                : Microsoft.Geospatial.AltitudeReference.Relative;
            set => SetAltRef(value);
        }

        public override bool UseRealWorldScale
        {
            // A missing marker compares as not real-world, so this reads false.
            get => _marker?.sizeType == OnlineMapsMarker3D.SizeType.realWorld;
            set => SetRealWorldScale(value);
        }

        public override bool ShowOutsideMapBounds
        {
            // The inverse of the marker's boundary check; with a missing marker, null == false is
            // false.
            get => _marker?.checkMapBoundaries == false;
            set
            {
                if (_marker == null) return;
                _marker.checkMapBoundaries = !value;
                _marker.Update();
            }
        }

        #endregion

        #region INITIALIZERS

        /// <summary>
        /// Every pin must implement this function to declare what object it is referencing.
        /// </summary>
        public void Init()
        {
            // Init needs an OnlineMapsMarker3DInstance on the same object whose marker is a 3D
            // marker; otherwise it throws.
            OnlineMapsMarker3DInstance inst = GetComponent<OnlineMapsMarker3DInstance>();
            _marker = inst.marker as OnlineMapsMarker3D ?? throw new ArgumentNullException();
            HasBeenFullyPositioned = true;
            _marker.Update();
        }

        private void SetLoc(Microsoft.Geospatial.LatLon loc)
        {
            if (_marker == null) return;
            // Coordinates are narrowed to float, which keeps about seven significant digits.
            _marker.position = new Vector2((float)loc.LongitudeInDegrees, (float)loc.LatitudeInDegrees);
            _marker.Update();
        }

        private void SetAltRef(Microsoft.Geospatial.AltitudeReference reference)
        {
            if (_marker == null) return;
            // Ellipsoid is absolute; Surface, Terrain, AboveSurface and Relative are relative to the
            // ground, so reading back returns Absolute or Relative.
            _marker.altitudeType = reference switch
            {
                Microsoft.Geospatial.AltitudeReference.Absolute => OnlineMapsAltitudeType.absolute,
                Microsoft.Geospatial.AltitudeReference.Ellipsoid => OnlineMapsAltitudeType.absolute,
                Microsoft.Geospatial.AltitudeReference.Surface => OnlineMapsAltitudeType.relative,
                Microsoft.Geospatial.AltitudeReference.Terrain => OnlineMapsAltitudeType.relative,
                Microsoft.Geospatial.AltitudeReference.AboveSurface => OnlineMapsAltitudeType.relative,
                Microsoft.Geospatial.AltitudeReference.Relative => OnlineMapsAltitudeType.relative,
                _ => throw new ArgumentOutOfRangeException(nameof(reference), reference, null)
            };
            // Reached only for the six listed references; any other value has already thrown,
            // leaving the marker unchanged.
            _marker.Update();
        }

        private void SetRealWorldScale(bool scale)
        {
            if (_marker == null) return;
            // Turning real-world scale off selects automatic sizing, not the previous size type.
            _marker.sizeType = scale ? OnlineMapsMarker3D.SizeType.realWorld : OnlineMapsMarker3D.SizeType.automatic;
            _marker.Update();
        }

        #endregion

        #region LOGGER

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<OnlineMapsPin>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<OnlineMapsPin>);
        }

        #endregion
    }
}
