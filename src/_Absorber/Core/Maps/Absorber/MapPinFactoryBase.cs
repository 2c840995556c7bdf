/*
 * Base for pin factories. AbsorberMap.Awake supplies the active map and the prefab through the two
 * setters, and subclasses create and recycle pins through BuildPin and ReturnPin. The located
 * BuildPin overload takes a bare pin from the abstract one and fills in location, altitude and
 * display defaults.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Pins.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Core.Maps.Absorber
{
    [AbsLog("")]
    public abstract class MapPinFactoryBase : IMapPinFactory
    {
        protected GameObject PinPrefab { get; private set; }
        protected AbsorberMap MapReference { get; private set; }
        
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapPinFactoryBase>());
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// With domain reload turned off, static fields survive between play sessions. So an
        /// already-created logger is replaced by a fresh Lazy and fetched again on first use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<MapPinFactoryBase>());
            }
        }
        public void SetPinPrefab(GameObject prefab)
        {
            PinPrefab = prefab;
        }

        public void SetActiveMap(AbsorberMap map)
        {
            MapReference = map;
        }

        public abstract AbsorberMapPinBase BuildPin();

        /// <summary>
        /// The altitude is always read against the ellipsoid, the pin is hidden outside the map
        /// bounds and it uses real-world scale. Its GameObject gets the given name, "Map Pin" by
        /// default.
        /// </summary>
        public virtual AbsorberMapPinBase BuildPin(Microsoft.Geospatial.LatLon location, double altitude,
            string name = "Map Pin")
        {
            var pin = BuildPin();
            pin.Location = location;
            pin.Altitude = altitude;
            pin.AltitudeReference = Microsoft.Geospatial.AltitudeReference.Ellipsoid;
            pin.ShowOutsideMapBounds = false;
            pin.UseRealWorldScale = true;
            pin.gameObject.name = name;
            return pin;
        }

        public abstract void ReturnPin(AbsorberMapPinBase pin);
    }
}
