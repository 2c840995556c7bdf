/*
 * Edit tool that keeps a snapshot of the loaded feature so its changes can be undone, and reports
 * every change to the owning NetworkFeatureCollection. Each override returns early when nothing is
 * loaded. Otherwise it runs the base edit and then calls UpdateFeatureEntry with CurrentFeature.
 * ResetChangesToFeature writes the snapshot back into the feature and reports that as well.
 */
using System;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Network.FeatureCollections;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools
{
    [Serializable]
    [AbsLog("")]
    public class FeatureObjectEditTool : BaseFeatureObjectEditTool
    {
        /// <summary>
        /// Snapshot set at load time; null until a feature has been loaded.
        /// </summary>
        protected NativeFeature? OriginalFeature;

        public FeatureObjectEditTool(NetworkFeatureCollection owner) : base(owner)
        {
        }

        /// <summary>
        /// Does nothing unless both a loaded feature and a snapshot exist.
        /// </summary>
        public void ResetChangesToFeature()
        {
            if (CurrentFeature is null || OriginalFeature is not { } cachedOrig)
            {
                return;
            }

            CurrentFeature.UpdateFeature(cachedOrig);
            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }

        /// <summary>
        /// Takes the feature's NativeFeature and gives it a new geometry object built from the
        /// current positions, type, altitude flag and surface offset. It stores that as the
        /// snapshot before handing off to the base load.
        /// </summary>
        public override void LoadFeatureForEditing(DynamicFeature feature)
        {
            var cloned = feature.Feature;
            var copiedGeometry = feature.Geometry;

            var newGeometry = new DynamicFeatureGeometry(
                copiedGeometry.Positions, copiedGeometry.GeometryType, copiedGeometry.HasAltitude,
                copiedGeometry.SurfaceOffset);

            cloned.ReplaceGeometry(newGeometry, false);

            OriginalFeature = cloned;

            base.LoadFeatureForEditing(feature);
        }

        public override void EditCoordinateInFeature(NetworkLocation newLocation)
        {
            // The early return skips the base call, so no OnGeometryUpdated is raised and
            // UpdateFeatureEntry is never given a null feature; each override below follows the
            // same pattern.
            if (CurrentFeature is null)
            {
                return;
            }

            base.EditCoordinateInFeature(newLocation);

            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }

        public override void AddCoordinateToFeature(NetworkLocation newLocation)
        {
            if (CurrentFeature is null)
            {
                return;
            }

            base.AddCoordinateToFeature(newLocation);

            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }

        public override void InsertCoordinateIntoFeature(NetworkLocation newLocation)
        {
            if (CurrentFeature is null)
            {
                return;
            }

            base.InsertCoordinateIntoFeature(newLocation);

            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }

        public override void RemoveCoordinateFromFeature()
        {
            if (CurrentFeature is null)
            {
                return;
            }

            base.RemoveCoordinateFromFeature();

            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }

        public override void UpdateFeatureProperties()
        {
            if (CurrentFeature is null)
            {
                return;
            }

            base.UpdateFeatureProperties();

            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }

        /// <summary>
        /// Reached only from the altitude setter after a real change, by which point the new type
        /// has already been applied to the feature.
        /// </summary>
        protected override void OnAltitudeTypeUpdated()
        {
            if (CurrentFeature is null)
            {
                return;
            }

            CollectionOwner.UpdateFeatureEntry(CurrentFeature);
        }
    }
}
