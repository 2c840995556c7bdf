/*
 * Places one active map feature in the world and keeps it there. BuildFeature copies the feature's
 * coordinates into CenterPoint and attaches a tooltip from the factory. It then registers a
 * positioning job and a rotation-matching job with the update scheduler, and sets the starting
 * position and rotation directly. UpdateFeature later swaps only the positioning job's data, and
 * KillFeature withdraws both jobs and raises OnKill. Every job call is keyed by this instance, so
 * Register, UpdateJobData and Withdraw must use the same object. SetTooltipFactory has to be
 * called again before each BuildFeature, because KillFeature clears the factory.
 */
using System;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Maps.GeoJson;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Core.Extensions.Logging;
using UnityEngine;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog("")]
    public class ActiveFeatureVisualizer : MonoBehaviour, IActiveFeatureVisualizer, IKillable
    {
        private ITooltip _tooltip;
        private GameObject _tooltipObject;
        private ITooltipFactory _tooltipFactory;
        
        public GameObject OwnerObject => gameObject;
        
        public ActiveFeature Feature { get; private set; }
        
        public Location CenterPoint { get; protected set; }
        
        public bool HasAlt { get; protected set; }
        
        /// <summary>
        /// Must run before BuildFeature. Without a factory, BuildFeature logs an error and stops
        /// after setting Feature and CenterPoint, so it makes no tooltip and registers no jobs.
        /// </summary>
        public void SetTooltipFactory(ITooltipFactory tooltipFactory)
        {
            _tooltipFactory = tooltipFactory;
        }

        public void BuildFeature(ActiveFeature feature)
        {
            Feature = feature;

            var featurePosition = Feature.Geometry.Coordinates;
            // CenterPoint copies all three coordinates even when HasAlt is false; the flag decides
            // later whether Altitude is used at all.
            CenterPoint = new(){Latitude = featurePosition.Lat, Longitude = featurePosition.Lon, Altitude = featurePosition.Alt};
            HasAlt = featurePosition.HasAlt;

            gameObject.name = $"{Feature.Properties.Name} Visualizer";

            if (_tooltipFactory is null)
            {
                Logger.Error(this, "ActiveFeatureVisualizer did not have a tooltip factory!");
                return;
            }
            
            _tooltip = _tooltipFactory.BuildTooltip(this, Feature.Properties.Sidc);
            _tooltip.SetOwner(this);

            _tooltipObject = _tooltip.GameObject;

            var currentTransform = transform;

            _tooltip.TooltipLabel = Feature.Properties.Name.ToString();
            _tooltip.UseNumberPlate = false;
            
            // When the feature has no altitude, -1000 is passed in place of CenterPoint.Altitude;
            // otherwise the feature's own altitude is used.
            var loc = new Microsoft.Geospatial.LatLonAlt(CenterPoint.Latitude, CenterPoint.Longitude, HasAlt ? CenterPoint.Altitude : -1000);
            JobScheduler.UpdateJobScheduler.Register<StaticAboveGroundJob, StaticPositioningJobElement>(this, new StaticPositioningJobElement()
            {
                Backing = currentTransform,
                Location = loc
            });
            
            // Ties this transform's rotation to the active map's transform, which must already
            // exist when BuildFeature runs.
            JobScheduler.UpdateJobScheduler.Register<MatchRotationJob, MatchRotationJobElement>(this, new MatchRotationJobElement()
            {
                child = currentTransform,
                parent = ActiveMap.ActiveMap.Current.transform
            });
            
            // we have to calculate the position - "push the object onto the plane"...
            var worldPos = LocationMapService.Instance.MapToWorldPosition((NetworkLocation)CenterPoint);

            // Setting position and rotation here puts the object in place at once, instead of
            // leaving it where it was until the registered jobs move it.
            currentTransform.position = worldPos;

            currentTransform.rotation = ActiveMap.ActiveMap.Current.transform.rotation;
        }

        /// <summary>
        /// In this case the kill here is close to needing nothing, since the Ground/Rotation job handling 
        /// is pooled as well!
        /// Therefore it only needs to return early to the pool...
        /// </summary>
        public void KillFeature()
        {
            JobScheduler.UpdateJobScheduler.Withdraw<StaticAboveGroundJob, StaticPositioningJobElement>(this);
            JobScheduler.UpdateJobScheduler.Withdraw<MatchRotationJob, MatchRotationJobElement>(this);

            gameObject.name = this.GetType().ToString();
            
            HasAlt = false;
            
            // Because the factory is cleared, a reused instance needs SetTooltipFactory again
            // before its next BuildFeature.
            _tooltipFactory = null;

            // Subscribers are told only after both job elements have been withdrawn.
            OnKill?.Invoke(this);
        }

        public event IKillable.KillHandler OnKill;

        /// <summary>
        /// Only the positioning job gets new data. The rotation job, the tooltip and Feature keep
        /// what BuildFeature set.
        /// </summary>
        public void UpdateFeature(ActiveFeatureGeometry newFeature)
        {
            var featurePosition = newFeature.Coordinates;
            CenterPoint = new(){Latitude = featurePosition.Lat, Longitude = featurePosition.Lon, Altitude = featurePosition.Alt};
            HasAlt = featurePosition.HasAlt;
            
            var loc = new Microsoft.Geospatial.LatLonAlt(CenterPoint.Latitude, CenterPoint.Longitude, HasAlt ? CenterPoint.Altitude : -1000);
            var jobElem = new StaticPositioningJobElement()
            {
                Backing = transform,
                Location = loc
            };
            
            JobScheduler.UpdateJobScheduler.UpdateJobData<StaticAboveGroundJob, StaticPositioningJobElement>(this, jobElem);
        }

        #region Logging Part

        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<ActiveFeatureVisualizer>());
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs when play mode starts. Static fields can survive when domain reload is off, so if a
        /// logger was already made, a new Lazy is put in place and the next use builds a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<ActiveFeatureVisualizer>());
            }
        }
        #endregion
    }
}
