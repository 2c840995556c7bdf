/*
 * Positions a geometry node through one of two job wrappers chosen at KillableStart. A true
 * altitude of exactly 0 selects an altitude-locking wrapper; any other altitude selects a static
 * positioning wrapper. Every location or offset change pushes VisualLocation into the current
 * wrapper, and enabling or disabling the object registers or withdraws it. A node that started at
 * altitude 0 switches to the static wrapper the first time it gets a nonzero altitude after an
 * altitude lock has been reported and before any unlock.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

namespace _Absorber.Infrastructure.Maps.GeoJson.Abstract
{
    [AbsLog]
    public abstract class StaticGeometryNodeVisualizer : GeometryEntryVisualizer, IAltitudeLockHandler
    {
        /// <summary>
        /// True between KillableStart and KillableDestroy; either hook logs an error when called
        /// out of that order.
        /// </summary>
        private bool _isRegistered;
        private IPositioningJobWrapper _currentJob;
        /// <summary>
        /// Whether the static wrapper is in use; once true, it stays true until the next
        /// KillableStart.
        /// </summary>
        private bool _hasAlt;
        /// <summary>
        /// Set by OnAltitudeLocked and cleared by OnAltitudeUnlocked; a nonzero altitude can switch
        /// wrappers only while it is set.
        /// </summary>
        private bool _isLocked;

        public void OnEnable()
        {
            // Before KillableStart, and after KillableDestroy, there is no wrapper, so enabling
            // the object does nothing.
            if (!_isRegistered || _currentJob == null)
            {
                return;
            }

            _currentJob.RegisterToJob();
        }

        public void OnDisable()
        {
            if (!_isRegistered || _currentJob == null)
            {
                return;
            }

            _currentJob.WithdrawFromJob();
        }

        public void OnAltitudeLocked(NetworkLocation lockedLocation)
        {
            // Cleared during the update so the locked location itself is passed to the current
            // wrapper instead of triggering the switch. It is set afterwards so later nonzero
            // altitudes do switch. The update is announced, so OnLocationUpdated fires while the
            // node is alive.
            _isLocked = false;
            UpdateLocation(lockedLocation, true);
            _isLocked = true;
        }

        public void OnAltitudeUnlocked()
        {
            _isLocked = false;
        }

        public override void OnDeselect(BaseEventData data)
        {
            base.OnDeselect(data);
        }

        protected override void KillableAwake()
        {
        }

        protected override void KillableStart()
        {
            if (_isRegistered)
            {
                Logger.Error(this, "Error in pooling! Check logic!");
            }

            _isRegistered = true;

            // Exact comparison: only an altitude of exactly 0 selects the locking wrapper, so for
            // example 0.01 goes straight to the static wrapper.
            if (TrueLocation.Altitude == 0)
            {
                SetAltLockingWrapper();
                _hasAlt = false;
                return;
            }

            SetStaticWrapper();
            _hasAlt = true;
        }

        protected override void KillableDestroy()
        {
            if (!_isRegistered)
            {
                Logger.Error(this, "Error in pooling! Check logic!");
            }

            _currentJob?.Dispose();
            _currentJob = null;
            _isRegistered = false;
        }

        protected override void UpdateLocation(NetworkLocation location, bool announceUpdate = false)
        {
            // The base call runs this class's override of RecalculateSurfaceElevation, so the
            // wrapper already holds the new VisualLocation here.
            base.UpdateLocation(location, announceUpdate);

            if (!IsAlive || _currentJob == null)
            {
                return;
            }

            // catch newly elevated marker
            if (!_hasAlt && TrueLocation.Altitude != 0 && _isLocked)
            {
                // The new wrapper is built from the current VisualLocation, so it needs no
                // separate Location assignment before returning. For example, raising the altitude
                // from 0 to 30 with the default offset builds the static wrapper at 32.5.
                SetStaticWrapper();
                _hasAlt = true;
                return;
            }

            _currentJob.Location = VisualLocation;
        }

        protected override void RecalculateSurfaceElevation()
        {
            base.RecalculateSurfaceElevation();

            if (!IsAlive || _currentJob == null)
            {
                return;
            }

            // Also covers SurfaceOffset changes, which do not go through UpdateLocation.
            _currentJob.Location = VisualLocation;
        }

        private void SetAltLockingWrapper()
        {
            // Disposes any previous wrapper before replacing it, so _currentJob holds at most one
            // wrapper at a time.
            _currentJob?.Dispose();

            // Both transforms are this node's own transform, whereas the feature visualizer pairs
            // a hidden backing object with its visual transform.
            var jobElement = new AltLockingJobElement
            {
                Location = (LatLonAlt)VisualLocation,
                RealTransform = transform,
                VisualsTransform = transform
            };
            _currentJob = new AltLockingJobWrapper(this, jobElement);
        }

        private void SetStaticWrapper()
        {
            _currentJob?.Dispose();

            var posElement = new StaticPositioningJobElement
            {
                Location = (LatLonAlt)VisualLocation,
                Backing = transform
            };
            _currentJob = new StaticPositioningJobWrapper(this, posElement);
        }

        #region Logging

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // supply new logger to lambda if already evaluated
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<StaticGeometryNodeVisualizer>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<StaticGeometryNodeVisualizer>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
