/*
 * Shows ActiveFeatures on the map as locatables and tracks them by feature id. AddFeature gets a
 * pooled blueprint from ActiveVectorToBlueprintFactory, builds a locatable at the feature's
 * coordinates, tags it with feature and name properties, and records it. The blueprint goes back
 * to the factory when the locatable is killed, or at once if building fails. RemoveFeature
 * destroys the locatable through MapLocatableManager and forgets the id. UpdateFeatureGeometry
 * moves an existing locatable through LocationMapService. The factory is created in Awake, so
 * every blueprint path depends on Awake having run.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.App.MapLocatables.Tooltip;
using Assets._Absorber.Infrastructure.Maps.Layers;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace _Absorber.Infrastructure.Maps.Layers
{
    [AbsLog]
    public class ActiveVectorLayerVisualizer : SerializedMonoBehaviour
    {
        /// <summary>
        /// Unity cannot serialize an interface field by itself, so Odin serialization fills this
        /// one.
        /// </summary>
        [SerializeField]
        [OdinSerialize] private ITooltipFactory _tooltipFactory;

        /// <summary>
        /// Every blueprint handed out by the factory is a clone of this template.
        /// </summary>
        [SerializeField] private MapLocatableFactoryBlueprint templateBlueprint;

        // Instance of the conversion blueprint factory.
        private ActiveVectorToBlueprintFactory _factory;

        // Store built locatables per ActiveFeatureId.
        private readonly Dictionary<ActiveFeatureId, UniversalMapLocatable> _builtLocatables = new();


        private void Awake()
        {
            // Initialize the conversion factory with the template.
            _factory = new ActiveVectorToBlueprintFactory(templateBlueprint);
        }

        /// <summary>
        /// Builds and displays a locatable for the provided ActiveFeature.
        /// </summary>
        /// <param name="feature">The ActiveFeature to visualize.</param>
        public void AddFeature(ActiveFeature feature)
        {
            // Convert the ActiveFeature into a blueprint.
            var blueprint = GetBlueprint(feature); 

            // Build a locatable using the factory.
            var locatable = MapLocatableFactory.Instance.BuildLocatable(
                blueprint,
                feature.Geometry.Coordinates.ToLocation(),
                feature.Properties.Name.ToString(),
                feature.Id.Guid);

            // No locatable exists to fire OnKill, so the blueprint is returned here. Otherwise it
            // would stay checked out of the pool.
            if (locatable == null) { ReturnBlueprint(blueprint); return; }

            var featureLocatableProperty =
                new MapLocatableActiveFeatureProperty { Feature = feature };
            // The name is also passed to BuildLocatable above; this stores it as a property that
            // can be read from the locatable.
            var nameProperty = new MapLocatableNameProperty{ Name = feature.Properties.Name.ToString()};
            locatable.LocatableProperties.UpdateValueOfProperty(featureLocatableProperty);
            locatable.LocatableProperties.UpdateValueOfProperty(nameProperty); 

            // Dictionary.Add throws if this feature id is already tracked, so a feature must be
            // removed before it is added again.
            _builtLocatables.Add(feature.Id, locatable);
            // The lambda captures this blueprint, which ties its return to the locatable's
            // lifetime rather than to RemoveFeature.
            locatable.OnKill += _ => ReturnBlueprint(blueprint);
        }

        public MapLocatableFactoryBlueprint GetBlueprint(ActiveFeature feature)
        {
            return _factory.GetBlueprint(feature); 
        }

        public void ReturnBlueprint(MapLocatableFactoryBlueprint blueprint)
        {
            _factory.ReturnBlueprint(blueprint);
        }

        /// <summary>
        /// Removes the locatable associated with the given ActiveFeature.
        /// </summary>
        /// <param name="feature">The feature whose locatable is removed.</param>
        public void RemoveFeature(ActiveFeature feature)
        {
            // An unknown id is a no-op; Remove below runs either way and does nothing if the id is
            // absent.
            if (_builtLocatables.TryGetValue(feature.Id, out var locatable))
            {
                MapLocatableManager.Instance.DestroyMapLocatable(locatable);
            }
            _builtLocatables.Remove(feature.Id);
        }

        /// <summary>
        /// Updates the visualized geometry of an existing feature.
        /// </summary>
        /// <param name="id">The ActiveFeatureId of the feature to update.</param>
        /// <param name="geometry">New geometry to apply.</param>
        public void UpdateFeatureGeometry(ActiveFeatureId id, ActiveFeatureGeometry geometry)
        {
            // Ids that were never added, or were already removed, are ignored.
            if (!_builtLocatables.TryGetValue(id, out var locatable))
                return;

            // Only the position changes; the blueprint and its boundary area are not rebuilt for
            // the new geometry.
            var newLocation = geometry.Coordinates.ToLocation();
            LocationMapService.Instance.UpdateLocation(locatable, newLocation);
        }

        public void ClearAllFeatures()
        {
        }

        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ActiveVectorLayerVisualizer>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<ActiveVectorLayerVisualizer>());
        }
    }
}
