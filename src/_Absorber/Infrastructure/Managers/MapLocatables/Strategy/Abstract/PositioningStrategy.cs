/*
 * Shared base for strategies that place a map-locatable object. It holds the owner and a
 * last-known network location, and leaves updates, disposal and the backing transforms to
 * subclasses. By default, location reads return CurrentLocation, and the world position comes from
 * projecting it through the active map. Relative altitude is measured between the two backing
 * transforms that a subclass supplies.
 */
using System;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract
{
    public abstract class PositioningStrategy : IPositioningStrategy, IDisposable
    {
        /// <summary>
        /// Set in the constructor; each subclass decides whether its updates write it back.
        /// </summary>
        protected NetworkLocation CurrentLocation;

        public abstract bool IsBelowGround { get; }
        public abstract bool IsInitialized { get; }

        public IMapLocatable Owner { get; }

        protected PositioningStrategy(IMapLocatable owner, NetworkLocation initialLocation)
        {
            Owner = owner;
            CurrentLocation = initialLocation;
        }

        public abstract void Dispose();

        public abstract void UpdateStrategy(NetworkLocation location);

        public abstract void UpdateStrategy(Vector3 position);

        public virtual NetworkLocation GetLocation() { return CurrentLocation; }

        public virtual void GetLocation(out double latitude, out double longitude, out double altitude,
            out double relativeAltitude)
        {
            latitude = CurrentLocation.Latitude;
            longitude = CurrentLocation.Longitude;
            altitude = CurrentLocation.Altitude;

            relativeAltitude = CalcRelAlt();
        }

        public virtual Vector3 GetLocationWorld()
        {
            return ActiveMap.Current.TransformLatLonAltToWorldPoint(CurrentLocation);
        }

        public abstract Transform GetBackingTransform();
        public abstract Transform GetSurfaceBackingTransform();

        /// <summary>
        /// Takes the straight-line distance between the backing and surface backing transforms,
        /// makes it negative when IsBelowGround, then multiplies by the map scale: a distance of 3
        /// below ground with scale 2 gives -6.
        /// </summary>
        protected virtual double CalcRelAlt()
        {
            var wgsPin = GetBackingTransform();
            var grdPin = GetSurfaceBackingTransform();

            var distance = Vector3.Distance(wgsPin.transform.position, grdPin.transform.position);
            if (IsBelowGround) { distance *= -1; }

            return distance * ActiveMap.Current.GetScale();
        }
    }
}
