/*
 * Places a GeoJSON feature's visualization on the map and manages it through build, update and
 * kill. BuildFeature stores the feature, derives its center and point list, and lets the subclass
 * draw it through CreateVisualization. It then registers two per-frame jobs keyed by this object:
 * one pairs a hidden backing transform with this transform at the center location, and the other
 * matches this transform's rotation to the active map. UpdateFeature recomputes the geometry and
 * refreshes the first job only when the center moves. KillFeature tears the visualization down,
 * withdraws both jobs and resets the state so the object can be reused.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using _Absorber.Core.Extensions.Killable;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.GeoJson;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Extensions.Locations;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Render;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using UnityEngine;
using Debug = UnityEngine.Debug;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using Location = _Absorber.Core.Maps.Locations.Location;
using Object = UnityEngine.Object;

namespace _Absorber.Infrastructure.Maps.GeoJson.Abstract
{
    [RequireComponent(typeof(KillableComponentController))]
    [AbsLog]
    public abstract class FeatureObjectVisualizer : MonoBehaviour, IFeatureObjectVisualizer, IKillable
    {
        public string FeaturePoolKey { get; private set; } = "";

        /// <summary>
        /// Built from the feature in BuildFeature; FeatureName and the GameObject name are read
        /// from its NameProperty.
        /// </summary>
        [NonSerialized] protected FeatureObjectExtensions.FeatureVisualizerProperties VisualizerProperties;

        /// <summary>
        /// Must be assigned in the inspector, because BuildFeature and SetFeatureLayer call it
        /// without a null check.
        /// </summary>
        [SerializeField] protected RenderLayerElement renderLayer = null;

        [field: NonSerialized] public IFeature FeatureObject { get; protected set; }
        [field: NonSerialized] public Location CenterPoint { get; protected set; }

        [field: NonSerialized] public string FeatureName { get; protected set; }

        /// <summary>
        /// Filled by CalculateCenterPoint with one entry per geometry coordinate. That method only
        /// appends, so UpdateGeometry and KillFeature clear the list first.
        /// </summary>
        protected readonly List<Location> LocationPoints = new();

        public event IKillable.KillHandler OnKill;

        public GameObject OwnerObject => gameObject;
        [field: NonSerialized] public bool HasAltitude { get; protected set; }

        protected MaterialPropertyBlock MatProperties;

        [SerializeField]
        private KillableComponentController killableController;

        /// <summary>
        /// Hidden helper object created in Awake. It is handed to the altitude-locking job as
        /// RealTransform, while this object's transform is the VisualsTransform.
        /// </summary>
        private Transform _backingTransform;

        /// <summary>
        /// Altitude given to the backing location when HasAltitude is false, which is its value
        /// unless a subclass sets it.
        /// </summary>
        private const int DefaultMinAlt = -500;

        protected virtual void Awake()
        {
            MatProperties = new MaterialPropertyBlock();
            // HideAndDontSave hides the object and keeps Unity from saving or unloading it, so
            // OnDestroy destroys it explicitly.
            var backing = new GameObject
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            _backingTransform = backing.transform;
        }

        protected virtual void OnDestroy()
        {
            if (_backingTransform != null)
            {
                Destroy(_backingTransform.gameObject);
            }
        }

        public void SetFeatureKey(string key)
        {
            FeaturePoolKey = key;
        }

        public void BuildFeature(IFeature feature)
        {
            FeatureObject = feature;
            // Runs before BuildProperties and CreateVisualization, so LocationPoints and
            // CenterPoint are already filled when the subclass draws.
            CenterPoint = CalculateCenterPoint();
            VisualizerProperties = FeatureObjectExtensions.BuildProperties(feature);
            FeatureName = VisualizerProperties.NameProperty.Name;

            gameObject.name = $"{VisualizerProperties.NameProperty.NameEnglish} Visualizer";
            CreateVisualization(feature);
            // Overrides any layer the subclass set during CreateVisualization; SetFeatureLayer can
            // change it afterwards.
            renderLayer.ChangeLayer("customLayer");


            // force a ground surface offset
            var backClone = CenterPoint.Clone();
            // Only the clone is lowered, so CenterPoint keeps the feature's own altitude.
            if (!HasAltitude)
            {
                backClone.Altitude = DefaultMinAlt;
            }

            #region Backing job

            // position backing to match
            var altElement = new AltLockingJobElement
            {
                RealTransform = _backingTransform,
                VisualsTransform = transform,
                Location = backClone.LocationToGeoLatLonAlt()
            };
            // Registered with this object as the key. UpdateGeometry replaces its data and
            // KillFeature withdraws it, using the same key and job types.
            JobScheduler.UpdateJobScheduler.Register<AltLockingLateUpdateJob, AltLockingJobElement>(this, altElement);

            // match rotation on target
            var matchingElement = new MatchRotationJobElement
            {
                child = transform,
                parent = ActiveMap.ActiveMap.Current.transform
            };
            JobScheduler.UpdateJobScheduler.Register<MatchRotationJob, MatchRotationJobElement>(this, matchingElement);

            #endregion

            #region Place position

            // Sets the initial placement from the center; after this the registered jobs adjust
            // the transform every frame.
            var worldPosition = LocationMapService.Instance.MapToWorldPosition(CenterPoint);
            transform.position = worldPosition;
            transform.rotation = ActiveMap.ActiveMap.Current.transform.rotation;

            #endregion

            // Done last, so the controller is initialized only once the feature is fully placed.
            killableController.InitializeControllerFromKillable(this);
        }

        public void SetFeatureLayer(string layerName)
        {
            renderLayer.ChangeLayer(layerName);
        }

        public void UpdateFeature(IFeature feature)
        {
            FeatureObject = feature;
            UpdateGeometry();
        }

        private void UpdateGeometry()
        {
            LocationPoints.Clear();

            // Kept so the job data is rewritten only when the center actually moves; an unchanged
            // center skips straight to the geometry refresh.
            var oldcenter = CenterPoint;
            CenterPoint = CalculateCenterPoint();
            if (!oldcenter.Equals(CenterPoint))
            {
                #region Backing job

                var backClone = CenterPoint.Clone();
                if (!HasAltitude)
                {
                    backClone.Altitude = DefaultMinAlt;
                }

                var altElement = new AltLockingJobElement
                {
                    RealTransform = _backingTransform,
                    VisualsTransform = transform,
                    Location = backClone.LocationToGeoLatLonAlt()
                };
                // Uses UpdateJobData instead of Register, because BuildFeature already registered
                // an element under this key.
                JobScheduler.UpdateJobScheduler
                    .UpdateJobData<AltLockingLateUpdateJob, AltLockingJobElement>(this, altElement);

                #endregion
            }

            UpdateVisualizationGeometry();
        }

        protected virtual Location CalculateCenterPoint()
        {
            // Side effect: appends every coordinate to LocationPoints. For example, a MultiPoint
            // with (0,0), (2,0), (2,2) and (0,2) adds four locations and returns the centroid
            // (1,1).
            foreach (var feature in FeatureObject.Geometry.Coordinates)
            {
                LocationPoints.Add(feature.CoordinateToLocation());
            }

            return FeatureObject.Geometry.Centroid.Coordinate.CoordinateToLocation();
        }

        protected virtual void UpdateVisualizationGeometry()
        {
            // The default refresh redraws from scratch; subclasses can override it to update in
            // place.
            KillVisualization();
            CreateVisualization(FeatureObject);
        }

        protected static bool ContainsHebrew(string s)
        {
            // True if any character is in the Hebrew block, because the pattern is not anchored.
            return Regex.IsMatch(s, @"[\p{IsHebrew}]+");
        }

        protected static bool ContainsArabic(string s)
        {
            return Regex.IsMatch(s, @"[\p{IsArabic}]+");
        }

        protected static bool IsEnglish(string s)
        {
            // The whole string must be ASCII and non-empty, so both "" and "Café" give false.
            return Regex.IsMatch(s, @"^[\u0000-\u007F]+$");
        }

        /// <summary>
        /// Passes text that contains Hebrew anywhere or is pure ASCII; Arabic-only text fails. A
        /// null string makes Regex.IsMatch throw.
        /// </summary>
        protected static bool IsValidLabelText(string s)
        {
            return ContainsHebrew(s) || IsEnglish(s);
        }

        #region Kill Handling

        public void KillFeature()
        {
            // Caught so that a failing subclass teardown still lets the reset, the job withdrawal
            // and OnKill below run.
            try
            {
                KillVisualization();
            }
            catch (Exception e)
            {
                Logger.Error(this, $"{e}");
            }

            FeatureName = "";
            gameObject.name = GetType().ToString();
            FeatureObject = null;
            LocationPoints.Clear();
            CenterPoint = new Location();
            // Moves the object to (10000, 10000, 10000) in world space rather than deactivating
            // it.
            transform.position = Vector3.one * 10000f;

            JobScheduler.UpdateJobScheduler.Withdraw<AltLockingLateUpdateJob, AltLockingJobElement>(this);
            JobScheduler.UpdateJobScheduler.Withdraw<MatchRotationJob, MatchRotationJobElement>(this);

            // Subscribers are cleared after they are invoked, so they are not called again on a
            // later kill of the same object.
            OnKill?.Invoke(this);
            OnKill = null;
        }

        protected abstract void CreateVisualization(IFeature feature);

        protected abstract void KillVisualization();

        #endregion

        #region Logging

        /// <summary>
        /// Unity calls this at SubsystemRegistration each time play starts. Static fields can
        /// survive between play sessions when domain reload is skipped, so a logger created in an
        /// earlier session is replaced.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // supply new logger to lambda if already evaluated
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureObjectVisualizer>());
            }
        }


        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<FeatureObjectVisualizer>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
