/*
 * Base for pooled components that place and draw one dynamic feature relative to the active map.
 * SetFeature computes the feature's midpoint, creates a positioning job wrapper and registers a
 * rotation job. It then calls the subclass's BuildVisuals. UpdateVisuals recomputes the midpoint,
 * and assigning FeatureLocation either updates the wrapper's location or rebuilds the wrapper when
 * the feature's altitude mode changes. Features without their own altitude can adopt a locked
 * altitude through OnAltitudeLocked. KillableDestroy clears the feature, calls CleanVisuals and
 * tears down both jobs, so the component can be reused.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JetBrains.Annotations;
using JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;


namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers
{
    public abstract class BaseFeatureVisualizationStrategy : MonoBehaviour, IFeatureVisualizationStrategy, IKillableComponent, IAltitudeLockHandler
    {
        [SerializeField]
        private RenderLayerElement renderElement;
        [SerializeField]
        private VisualizerStrategyLabelContainer labelContainer;

        #region Variables

        [CanBeNull] protected DynamicFeature Feature;

        /// <summary>
        /// True only between SetFeature and DeregisterVisuals. While it is false, UpdateLocation
        /// and DeregisterVisuals return without doing anything.
        /// </summary>
        private bool _isRegistered = false;
        
        /// <summary>
        /// Written only by UpdateLocation to record which wrapper kind it last built. It starts as
        /// Yes, the first enum member.
        /// </summary>
        private HasAltitude _registryType;

        private bool _hasAlt;

        /// <summary>
        /// Its transform is passed to AltLockingJobElement as RealTransform, while this component's
        /// own transform is passed as VisualsTransform.
        /// </summary>
        private GameObject _scapeGoat;
        private NetworkLocation _featureLocation;
        protected NetworkLocation FeatureLocation
        {
            get => _featureLocation;
            // Every assignment runs UpdateLocation, so the positioning job sees the new value.
            // This includes the assignment made in OnAltitudeLocked.
            set
            {
                _featureLocation = value;
                UpdateLocation();
            }
        }
        
        [CanBeNull] private IPositioningJobWrapper _currentJob;
        
        protected const float ScaleFactor = 0.001f;

        #endregion

        #region Properties

        [CanBeNull]
        public DynamicFeature DynamicFeature => Feature;

        protected bool HasAlt => _hasAlt;

        #endregion

        #region Unity Callbacks

        public virtual void Awake()
        {
            _scapeGoat = new GameObject
            {
                // Hidden helper object that is never saved with the scene
                hideFlags = HideFlags.HideAndDontSave
            };
        }

        public virtual void OnDestroy()
        {
            // HideAndDontSave objects are not removed with the scene, so the helper is destroyed
            // explicitly here.
            Destroy(_scapeGoat);
        }

        #endregion

        #region Actions

        public virtual void SetFeature(DynamicFeature newFeature)
        {
            Feature = newFeature;

            // Setup everything position-related on the main thread once here, rather than
            // potentially creating many clones of this stuff later when we enqueue jobs.
            NetworkLocation? midpoint = CalculateFeatureMidpoint();
            // While _isRegistered is still false, the setter's UpdateLocation returns at once, so
            // the following lines create the job wrapper instead.
            FeatureLocation = midpoint ?? default;
            _hasAlt = Feature.Geometry.HasAltitude;
            _currentJob = GetJobWrapper();

            var matchRotation = new MatchRotationJobElement
            {
                child = transform,
                parent = ActiveMap.ActiveMap.Current.transform,
            };
            // Registers this transform as the child of the active map's transform with
            // MatchRotationJob; DeregisterVisuals withdraws it again.
            _ = UpdateJobScheduler.Register<MatchRotationJob, MatchRotationJobElement>(this, matchRotation);

            _isRegistered = true;
            
            renderElement.ChangeLayer("Dynamic Point");
            
            // Runs last, so subclasses already see Feature, FeatureLocation, the altitude flag and
            // the job wrapper.
            BuildVisuals();
        }

        void IKillableComponent.KillableDestroy()
        {
            // Feature is cleared before CleanVisuals, so subclass cleanup cannot rely on it.
            Feature = null;

            CleanVisuals();
            DeregisterVisuals();
        }

        public void UpdateVisuals()
        {
            if (Feature is not null)
            {
                _hasAlt = Feature.Geometry.HasAltitude;
                // Re-derives the altitude flag and midpoint on each update so that geometry
                // changes on the same feature are picked up. The setter then pushes the result to
                // the job.
                FeatureLocation = CalculateFeatureMidpoint() ?? default;
            }
            
            UpdateLabel();
            UpdateVisualsInternal();
        }

        public void OnAltitudeLocked(NetworkLocation lockedLocation)
        {
            // Only a location without its own altitude and with zero altitude takes the locked
            // one. For example, a 2D feature's midpoint at altitude 0 accepts a lock at 120; after
            // that, later locks are ignored because the altitude is no longer 0.
            if (_hasAlt || FeatureLocation.Altitude != 0)
            {
                return;
            }

            FeatureLocation = lockedLocation;
            // Recalc the visuals (transform.localPosition/transform.position) for the new FeatureLocation.Altitude
            // We don't need to recalc the location because that's already what we got from OnAltitudeLocked.
            UpdateVisualsInternal();
        }

        public void OnAltitudeUnlocked() { }

        protected abstract void UpdateVisualsInternal();
        protected abstract void CleanVisuals();
        /// <summary>
        /// BuildVisuals is called at the end of SetFeature, CleanVisuals from KillableDestroy, and
        /// UpdateVisualsInternal from UpdateVisuals and OnAltitudeLocked.
        /// </summary>
        protected abstract void BuildVisuals();

        #endregion

        #region Utilities

        protected static double[] CalculatePointOffset(NetworkLocation featureLocation, NetworkLocation pointLocation)
        {
            // Subclasses read the returned array as x, y and z components.
            return ConversionHelper.GetDistanceBetweenLocationsAsVector(featureLocation, pointLocation);
        }

        protected virtual NetworkLocation? CalculateFeatureMidpoint()
        {
            if (Feature is null)
            {
                return null;
            }

            int numPositions = Feature.Geometry.Positions.Length;
            switch (numPositions)
            {
                case 0:
                    // Returns null, the default of the nullable return type; callers turn it into
                    // a default location with ??.
                    return default;
                case 1:
                    return Feature.Geometry.Positions[0];
            }

            // Computes the plain arithmetic mean of all positions. For example, (lat 10, lon 20,
            // alt 0) and (lat 12, lon 24, alt 100) give lat 11, lon 22, alt 50; altitude is
            // accumulated as a float.
            double totalLatitude = 0;
            double totalLongitude = 0;
            float totalAltitude = 0;
            for (int i = 0; i < numPositions; i++)
            {
                NetworkLocation location = Feature.Geometry.Positions[i];

                totalLatitude += location.Latitude;
                totalLongitude += location.Longitude;
                
                totalAltitude += location.Altitude;
            }

            return new NetworkLocation
            {
                Latitude = totalLatitude / numPositions,
                Longitude = totalLongitude / numPositions,
                
                Altitude = totalAltitude / numPositions,
            };
        }

        private void UpdateLabel()
        {
            if (labelContainer is null || Feature is null)
            {
                return;
            }
            
            labelContainer.LoadFeatureProperties(Feature.Properties);
        }
        
        private void UpdateLocation()
        {
            if (!ActiveMap.ActiveMap.IsValidAndLoaded || !_isRegistered)
            {
                return;
            }

            // A null feature counts as having no altitude.
            _hasAlt = Feature?.Geometry.HasAltitude ?? false;

            // If the altitude mode matches the last wrapper kind built, only the location is
            // pushed. Otherwise the wrapper is disposed and rebuilt for the new mode.
            if (_hasAlt == (_registryType == HasAltitude.Yes))
            {
                // Still need an override for this in case something like the altitude lock changes.
                UpdateJobData();
                return;
            }
            
            _currentJob?.Dispose();
            _currentJob = GetJobWrapper();
            _registryType = _hasAlt ? HasAltitude.Yes : HasAltitude.No;
        }

        private void DeregisterVisuals()
        {
            if (!_isRegistered)
            {
                return;
            }
            
            // Disposes the positioning wrapper and withdraws the rotation job added in SetFeature.
            // Resetting _isRegistered afterwards makes a second call a no-op.
            _currentJob?.Dispose();
            _currentJob = null;
            
            _ = UpdateJobScheduler.Withdraw<MatchRotationJob, MatchRotationJobElement>(this);
            
            _isRegistered = false;
            _hasAlt = false;
        }

        private void UpdateJobData()
        {
            if (_currentJob == null)
            {
                return;
            }
            
            // Updates the existing wrapper in place instead of disposing and rebuilding it.
            _currentJob.Location = FeatureLocation;
        }

        private IPositioningJobWrapper GetJobWrapper()
        {
            // Features with their own altitude get a StaticPositioningJobWrapper backed by this
            // transform. Others get an AltLockingJobWrapper that is given both the hidden helper's
            // transform and this transform.
            if (_hasAlt)
            {
                var location = new StaticPositioningJobElement
                    {
                        Location = FeatureLocation,
                        Backing = transform,
                    };

                return new StaticPositioningJobWrapper(this, location);
            }
            
            var elem = new AltLockingJobElement
            {
                Location = FeatureLocation,
                
                RealTransform = _scapeGoat.transform,
                VisualsTransform = transform,
            };

            return new AltLockingJobWrapper(this, elem);
        }

        private enum HasAltitude
        {
            Yes,
            No,
        }
        #endregion
    }
}
