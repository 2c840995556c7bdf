using System.Linq;
using _Absorber.Core.Managers.BoundaryManager.Behaviours.Boundaries;
using _Absorber.Core.Managers.BoundaryManager.Behaviours.Boundaries.Strategies.Timeout.Extensions;
using _Absorber.Core.Managers.BoundaryManager.Behaviours.Boundaries.Strategies.Zone.Extensions;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using MapLocations.Settings.Factory.Extensions;
using Placeholder.App.Common.Utils.ObjectPool;
using UnityEngine;

namespace Assets._Absorber.Infrastructure.Maps.Layers
{
    /// <summary>
    /// Maps an ActiveFeature (LineString, Point, or Polygon) to a MapLocatableFactoryBlueprint.
    /// Creates clones from templates and clears/appends behaviors as needed.
    /// </summary>
    public class ActiveVectorToBlueprintFactory
    {
        private readonly MapLocatableFactoryBlueprint _baseTemplate;
        private EnhancedIndexedIdeableObjectPool<int, MapLocatableFactoryBlueprint> _blueprintPool;

        /// <summary>
        /// Constructs the factory with the base template from which all blueprints will be cloned.
        /// </summary>
        /// <param name="baseTemplate">Base template with common behaviors and settings.</param>
        public ActiveVectorToBlueprintFactory(MapLocatableFactoryBlueprint baseTemplate)
        {
            _baseTemplate = baseTemplate;
            // Pool entries are clones of the base template and are reset to it on reuse. They are
            // keyed by the feature's integer id.
            _blueprintPool = new EnhancedIndexedIdeableObjectPool<int, MapLocatableFactoryBlueprint>(
                    () => _baseTemplate.Clone(),
                    b => b.ResetToBlueprint(_baseTemplate),
                    b => b.Destroy(),
                    b => b.Value.AccumulativeId()
            );
        }

        /// <summary>
        /// Maps an ActiveFeature to a blueprint by cloning the base template,
        /// clearing its behaviours and offsets, then adding the appropriate components.
        /// </summary>
        /// <param name="feature">The feature to map.</param>
        /// <returns>A MapLocatableFactoryBlueprint configured according to the ActiveFeature.</returns>
        public MapLocatableFactoryBlueprint GetBlueprint(ActiveFeature feature)
        {
            // A feature id already in the pool gets the same blueprint instance back, so every
            // caller for that id shares one object. A null entry falls through and a new clone is
            // made.
            if (_blueprintPool.TryGet(feature.Id.IntegerValue, out var blueprint) && blueprint != null)
            {
                ConfigureBlueprint(blueprint, feature);
                return blueprint;
            }

            // Create a copy of the base template.
            blueprint = _baseTemplate.Clone();
            // Behaviours and offsets are cleared first, so only the strategies for this geometry
            // type end up on the clone.
            ConfigureBlueprint(blueprint, feature);

            // The new blueprint is stored under the feature id, so the next GetBlueprint for that
            // id returns it instead of cloning again.
            _blueprintPool.Return(feature.Id.IntegerValue, blueprint);
            return blueprint;
        }

        private void ConfigureBlueprint(MapLocatableFactoryBlueprint blueprint, ActiveFeature feature)
        {
            // Clear any previous behaviours and offsets.
            blueprint.ClearAllBehaviourStrategies();
            blueprint.ClearAllOffsetStrategies();

            switch (feature.Geometry.Type)
            {
                case ActiveFeatureGeometryType.LineString:
                    ApplyLineStringToBlueprint(blueprint, feature);
                    break;

                case ActiveFeatureGeometryType.Point:
                // Any geometry type without its own case, including unknown ones, is shown as a
                // point.
                default:
                    ApplyPointToBlueprint(blueprint, feature);
                    break;

                case ActiveFeatureGeometryType.Polygon:
                    ApplyPolygonToBlueprint(blueprint, feature);
                    break;
            }
        }

        /// <summary>
        /// Returns the blueprint to the pool for reuse.
        /// </summary>
        /// <param name="blueprint">Blueprint to return.</param>
        public void ReturnBlueprint(MapLocatableFactoryBlueprint blueprint)
        {
            // Strategies are cleared before the blueprint goes back to the pool, so a pooled
            // blueprint carries none of the behaviours set for its last feature.
            blueprint.ClearAllBehaviourStrategies();
            blueprint.ClearAllOffsetStrategies();
            _blueprintPool.Return(blueprint);
        }

        /// <summary>
        /// Applies point-specific properties to the blueprint.
        /// </summary>
        /// <param name="blueprint">Blueprint to customise.</param>
        /// <param name="feature">Feature containing point data.</param>
        private void ApplyPointToBlueprint(MapLocatableFactoryBlueprint blueprint, ActiveFeature feature)
        {
            // The point marker is raised 1.2 units on Y and scaled to one tenth on every axis.
            Vector3 offset = new Vector3(0, 1.2f, 0);
            Vector3 scale = new Vector3(0.1f, 0.1f, 0.1f);
            blueprint
                .WithLocatableState(LocatableState.Active)
                .WithAlwaysShowing()
                .WithAutoGivenOverride()
                .WithCustomPositionOffset(offset: offset);
            // Scale goes on LocatableSettings directly, not through the fluent chain above.
            blueprint.LocatableSettings.DesiredScale = scale;
        }

        /// <summary>
        /// Applies polygon-specific properties to the blueprint.
        /// </summary>
        /// <param name="blueprint">Blueprint to customise.</param>
        /// <param name="feature">Feature containing polygon data.</param>
        private void ApplyPolygonToBlueprint(MapLocatableFactoryBlueprint blueprint, ActiveFeature feature)
        {
            // Every coordinate of the feature is passed as the boundary outline, and the feature
            // name is used as its label.
            blueprint.WithBoundaryArea(50f, 50f, feature.Geometry.Coordinates.ToList(),
                feature.Properties.Name.ToString());
        }

        private void ApplyLineStringToBlueprint(MapLocatableFactoryBlueprint blueprint, ActiveFeature feature)
        {
        }
    }
}
