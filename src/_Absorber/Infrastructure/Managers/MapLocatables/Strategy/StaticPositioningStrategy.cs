/*
 * Places a map-locatable object through one backing transform, whose location is passed to a
 * StaticPositioningJobWrapper. The backing is either borrowed from a shared GameObject pool or
 * supplied by the caller. Construction moves it to the world point of the initial location.
 * Updates change CurrentLocation and forward it to the wrapper, skipping unchanged input. Dispose
 * disposes the wrapper and returns a pooled backing to the pool.
 */
using System;
using _Absorber.Core.ObjectPool;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using UnityEngine;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Strategy
{
    public class StaticPositioningStrategy : PositioningStrategy
    {
        private readonly Transform _backingTransform;
        private readonly StaticPositioningJobWrapper _jobWrapper;
        private readonly bool _usePool;

        /// <summary>
        /// Created on first construction and shared by every pooled instance.
        /// </summary>
        private static readonly Lazy<MonoBehaviourPool> GoPoolLazy =
            new(() => new MonoBehaviourPool(100, true, null, "Static Positioning Strategy Backing"));

        private static MonoBehaviourPool goPool => GoPoolLazy.Value;

        /// <summary>
        /// Both backing getters return the same transform, so the base relative altitude is a
        /// distance of 0 times the scale, which is 0.
        /// </summary>
        public override bool IsBelowGround => false;
        public override bool IsInitialized => ActiveMap.IsValidAndLoaded;

        public StaticPositioningStrategy(IMapLocatable owner, NetworkLocation initialLocation) : base(
            owner, initialLocation)
        {
            var go = goPool.Get();
            _backingTransform = go.transform;
            _usePool = true;

            _jobWrapper = new StaticPositioningJobWrapper(owner.Owner,
                new StaticPositioningJobElement
                {
                    Backing = _backingTransform,
                    Location = initialLocation
                });

            _backingTransform.position = ActiveMap.Current.TransformLatLonAltToWorldPoint(initialLocation);
        }

        public StaticPositioningStrategy(IMapLocatable owner, NetworkLocation initialLocation, Transform target) :
            base(owner, initialLocation)
        {
            _backingTransform = target;
            _usePool = false;

            _jobWrapper = new StaticPositioningJobWrapper(owner.Owner,
                new StaticPositioningJobElement
                {
                    Backing = _backingTransform,
                    Location = initialLocation
                });

            _backingTransform.position = ActiveMap.Current.TransformLatLonAltToWorldPoint(initialLocation);
        }

        public override void Dispose()
        {
            _jobWrapper.Dispose();
            // A caller-supplied target is left alone; a pooled backing is released only while its
            // Transform still exists.
            if (!_usePool || _backingTransform == null) return;

            goPool.Release(_backingTransform.gameObject);
        }

        public override void UpdateStrategy(NetworkLocation location)
        {
            // Equal locations return early, so the wrapper is not touched.
            if (CurrentLocation == location) return;

            CurrentLocation = location;
            LocationChanged();
        }

        public override void UpdateStrategy(Vector3 position)
        {
            // Compares against the backing's current position; Unity's Vector3 equality is
            // approximate, so very small moves are skipped too.
            if (_backingTransform.position == position) return;
            var loc = ActiveMap.Renderer.TransformWorldPointToLatLonAlt(position);
            CurrentLocation = loc;
            LocationChanged();
        }

        public override Transform GetBackingTransform() { return _backingTransform; }

        public override Transform GetSurfaceBackingTransform() { return _backingTransform; }

        /// <summary>
        /// Only the wrapper's Location is set; the backing transform is not moved here.
        /// </summary>
        private void LocationChanged() { _jobWrapper.Location = CurrentLocation; }
    }
}
