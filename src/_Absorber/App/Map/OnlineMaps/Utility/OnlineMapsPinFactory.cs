/*
 * Builds map pins as OnlineMaps 3D markers from pooled pin objects and returns them to the pool.
 * BuildPin finds the map and creates the pool on first use, registers the pooled object with the
 * map's marker manager, binds it with Init and then applies the default placement. ReturnPin
 * removes the marker component before releasing the object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Pins.Abstract;
using _Absorber.Core.ObjectPool;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;
using ZLog = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.App.Map.OnlineMaps.Utility
{
    [AbsLog]
    [UsedImplicitly, global::System.Serializable]
    public class OnlineMapsPinFactory : MapPinFactoryBase
    {
        private global::OnlineMaps _map;

        private MonoBehaviourComponentPool<OnlineMapsPin> _pinPool;

        /// <summary>
        /// Disposes the pool when the factory is finalized; the pool is null if BuildPin never ran.
        /// </summary>
        ~OnlineMapsPinFactory()
        {
            _pinPool?.Dispose();
        }

        #region IMPLEMENTATION

        public override AbsorberMapPinBase BuildPin()
        {
            if (PinPrefab == null || MapReference == null)
                throw new ArgumentNullException();

            // Looked up once and kept for later builds.
            if (_map == null) _map = MapReference.GetComponentInChildren<global::OnlineMaps>();

            // Starts with no preallocated pins.
            _pinPool ??= new MonoBehaviourComponentPool<OnlineMapsPin>(0, PinPrefab);

            OnlineMapsPin mapPin = _pinPool.GetByType();
            Transform container = _map.marker3DManager.container;

            // Registered at coordinates 0, 0; the pin stays there until its Location is set.
            _map.marker3DManager.CreateFromExistGameObject(0, 0, mapPin.gameObject);

            // Must run before the setters below, which do nothing while the pin has no marker.
            mapPin.Init();

            // worldPositionStays is false, so the pin keeps its local transform under the marker
            // container.
            mapPin.transform.SetParent(container, false);
            // Turned 180 degrees about y relative to the container.
            mapPin.transform.localRotation = Quaternion.Euler(0, 180, 0);

            mapPin.AltitudeReference = AltitudeReference.Absolute;
            mapPin.Altitude = 0;
            mapPin.ShowOutsideMapBounds = true;
            mapPin.UseRealWorldScale = true;

            return mapPin;
        }

        public override AbsorberMapPinBase BuildPin(LatLon location, double altitude, string name = "Map Pin")
        {
            // Defers to the base implementation.
            return base.BuildPin(location, altitude, name);
        }

        public override void ReturnPin(AbsorberMapPinBase pin)
        {
            // The marker component is destroyed and the pin object is handed back to the pool, so
            // a later BuildPin reuses it with a new marker.
            if (pin.TryGetComponent(out OnlineMapsMarker3DInstance instance))
                UnityEngine.Object.Destroy(instance);
            _pinPool.Release(pin.gameObject);
        }

        #endregion

        #region LOGGER

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<OnlineMapsPinFactory>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<OnlineMapsPinFactory>);
        }

        #endregion
    }
}
