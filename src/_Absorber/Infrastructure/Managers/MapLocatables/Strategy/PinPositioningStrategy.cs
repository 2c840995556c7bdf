/*
 * Positions a map-locatable object with three map pins from the active map's pin factory, one each
 * for the surface, ellipsoid and terrain altitude references. The constructor builds the pins at
 * (0, 0) and starts a background wait. Once the renderer reports the map fully loaded, that wait
 * marks the strategy initialized and moves the pins to the initial location. Updates move all
 * three pins to the new latitude and longitude but set altitude on the ellipsoid pin only.
 * Location reads come from the ellipsoid pin, not CurrentLocation, which keeps its constructor
 * value. Dispose returns the pins to the factory.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Pins.Abstract;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract;
using _Absorber.OsProto;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Strategy
{
    [AbsLog("")]
    public class PinPositioningStrategy : PositioningStrategy
    {
        /// <summary>
        /// Set only by ConfigurePins after the map loads; Dispose does not reset it.
        /// </summary>
        private bool _isInit;

        private AbsorberMapPinBase grdPin { get; set; }
        private AbsorberMapPinBase wgsPin { get; set; }
        private AbsorberMapPinBase terPin { get; set; }

        /// <summary>
        /// Example: an ellipsoid pin at y 2 and a surface pin at y 5 give true; if either pin is
        /// missing the result is false.
        /// </summary>
        public override bool IsBelowGround =>
            wgsPin != null && grdPin != null && wgsPin.transform.position.y < grdPin.transform.position.y;

        public override bool IsInitialized => _isInit;

        public PinPositioningStrategy(Core.Maps.Locatable.IMapLocatable owner, NetworkLocation initialLocation) :
            base(owner, initialLocation)
        {
            ConfigurePin(AltitudeReference.Surface);
            ConfigurePin(AltitudeReference.Ellipsoid);
            ConfigurePin(AltitudeReference.Terrain);

            // Fire-and-forget; the owner's destroy token ends the wait if the owner is destroyed
            // before the map loads.
            ConfigurePins(Owner.Owner.GetCancellationTokenOnDestroy()).Forget();
        }


        public override void Dispose()
        {
            // Each pin is returned only if it was built. The fields are then cleared, so a second
            // Dispose returns nothing and later reads take their missing-pin paths.
            if (grdPin != null)
            {
                ActiveMap.Current.PinFactory.ReturnPin(grdPin);
            }

            if (wgsPin != null)
            {
                ActiveMap.Current.PinFactory.ReturnPin(wgsPin);
            }

            if (terPin != null)
            {
                ActiveMap.Current.PinFactory.ReturnPin(terPin);
            }

            grdPin = null;
            wgsPin = null;
            terPin = null;
        }


        public override void UpdateStrategy(Vector3 worldPos)
        {
            // Converts through the renderer, then goes through the NetworkLocation overload so
            // both overloads share one path.
            var latLonAlt = ActiveMap.Renderer.TransformWorldPointToLatLonAlt(worldPos);
            UpdateStrategy((NetworkLocation)latLonAlt);
        }

        public override void UpdateStrategy(NetworkLocation loc) { UpdateStrategyInternal((LatLonAlt)loc); }

        private void UpdateStrategyInternal(LatLonAlt latLonAlt)
        {
            UpdateStrategyInternal(latLonAlt.LatLon);
            if (wgsPin != null)
            {
                wgsPin.Altitude = latLonAlt.AltitudeInMeters;
            }
        }

        private void UpdateStrategyInternal(LatLon latLon)
        {
            // If any pin failed to build, no pin moves, which keeps the three pins on the same
            // latitude and longitude.
            if (wgsPin == null || grdPin == null || terPin == null)
            {
                return;
            }

            grdPin.Location = latLon;
            wgsPin.Location = latLon;
            terPin.Location = latLon;
        }

        private float CalculateRelativeAlt()
        {
            // Returns -1 when either pin is missing. Otherwise only the vertical gap is scaled:
            // ellipsoid y 12, surface y 10 and scale 0.5 give 1.
            if (wgsPin == null || grdPin == null) { return -1f; }

            // as a quick means of testing just check the y coord between the gnd and wgs pins
            var yDistance = (wgsPin.transform.position.y - grdPin.transform.position.y) * ActiveMap.Current.GetScale();
            return yDistance;
        }

        public override NetworkLocation GetLocation()
        {
            GetLocation(out var lat, out var lon, out var alt, out var relAlt);
            return new _Absorber.Core.Maps.Locations.Location()
            {
                Latitude = (float)lat,
                Longitude = (float)lon,
                Altitude = (float)alt,
                RelativeAltitude = (float)relAlt
            };
        }

        public override void GetLocation(out double lat, out double lng, out double alt, out double relAlt)
        {
            // Without the ellipsoid pin, latitude, longitude and altitude all read as zero.
            var latLon = wgsPin == null ? default : wgsPin.Location;
            lat = latLon.LatitudeInDegrees;
            lng = latLon.LongitudeInDegrees;
            alt = wgsPin != null ? wgsPin.Altitude : 0;
            relAlt = CalculateRelativeAlt();
        }

        public override Vector3 GetLocationWorld()
        {
            // The fallback converts GetLocation's result, which is the zero location when the
            // ellipsoid pin is missing.
            return wgsPin != null
                ? wgsPin.transform.position
                : LocationMapService.Instance.MapToWorldPosition(GetLocation());
        }

        public override Transform GetBackingTransform() { return wgsPin.transform; }

        public override Transform GetSurfaceBackingTransform() { return grdPin.transform; }

        private async UniTaskVoid ConfigurePins(CancellationToken cancelToken)
        {
            await UniTask.WaitUntil(() => ActiveMap.Renderer.IsMapFullyLoaded, cancellationToken: cancelToken);
            // Returns without initializing if the owner was destroyed during the wait.
            if (cancelToken.IsCancellationRequested) { return; }

            _isInit = true;
            // Moves the pins, which have sat at (0, 0) until now, to the location given to the
            // constructor.
            UpdateStrategy(CurrentLocation);
        }

        private void ConfigurePin(AltitudeReference pinType)
        {
            var pin = ActiveMap.Current.PinFactory.BuildPin();
            // A null pin leaves its field unset, and that stops every later latitude and longitude
            // update for all pins.
            if (pin == null) return;

            pin.Altitude = 0;
            pin.Location = new LatLon(0, 0);
            pin.ShowOutsideMapBounds = true;
            pin.AltitudeReference = pinType;

            var name = Owner.Owner.name;

            switch (pinType)
            {
                case AltitudeReference.Surface:
                    pin.gameObject.name = "GRDPin " + name;
                    grdPin = pin;
                    break;
                case AltitudeReference.Ellipsoid:
                    pin.gameObject.name = "WGSPin " + name;
                    wgsPin = pin;
                    wgsPin.Altitude = 0;
                    break;
                case AltitudeReference.Terrain:
                    pin.gameObject.name = "TERPin " + name;
                    terPin = pin;
                    break;
                // Only the three references the constructor passes are handled; any other value
                // throws.
                default: throw new ArgumentOutOfRangeException(nameof(pinType), pinType, null);
            }
        }

        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PinPositioningStrategy>());
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // At each runtime start, a logger that was already created is dropped by replacing the
            // lazy, so the next use fetches a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PinPositioningStrategy>());
            }
        }

        #endregion
    }
}
