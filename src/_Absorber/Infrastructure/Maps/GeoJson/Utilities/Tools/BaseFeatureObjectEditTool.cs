/*
 * Edits the geometry and properties of one loaded DynamicFeature at a time. LoadFeatureForEditing
 * or CreateFeature sets CurrentFeature and copies its properties into the tool. The public
 * coordinate methods then act at CurrentIndex through private helpers that change the feature's
 * Positions list in place, and in ring mode those helpers mirror writes between the first and last
 * positions. Every public edit ends in RecalculateHasAlt, which raises OnGeometryUpdated and
 * reapplies the altitude rule. Subclasses supply OnAltitudeTypeUpdated, and GeometryPositionCount
 * follows the list length after each change.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Network.FeatureCollections;
using Unity.Collections;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools
{
    [AbsLog("")]
    public abstract class BaseFeatureObjectEditTool : BaseFeatureObjectTool, IDisposable
    {
        /// <summary>
        /// Null until a feature is loaded or created, and again after Dispose; every edit helper
        /// returns early while it is null.
        /// </summary>
        public DynamicFeature CurrentFeature { get; private set; }
        public event Action OnGeometryUpdated;

        int _currentIndex;
        /// <summary>
        /// Only negative values are clamped, to 0; there is no upper bound, and Insert treats an
        /// index at or past the end as an append.
        /// </summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            set => _currentIndex = value < 0 ? 0 : value;
        }

        /// <summary>
        /// Set when a Ring is loaded and cleared when a Point or Line is loaded. While set, edits
        /// keep the first and last positions equal so the ring stays closed.
        /// </summary>
        private bool _ringMode;

        /// <summary>
        /// Gives an empty string when no feature is loaded, through the null case below.
        /// </summary>
        public string FeatureDefaultName => DefaultFeatureName(CurrentFeature?.Geometry.GeometryType);

        /// <summary>
        /// Maps a geometry type to a default name constant from the base class; any type other than
        /// these three throws.
        /// </summary>
        private static string DefaultFeatureName(DynamicFeatureGeometryType? geometryType) =>
            geometryType switch
            {
                DynamicFeatureGeometryType.Point => DefaultPointFeatureName,
                DynamicFeatureGeometryType.Line => DefaultLineFeatureName,
                DynamicFeatureGeometryType.Polygon => DefaultPolygonFeatureName,
                null => string.Empty,
                _ => throw new ArgumentOutOfRangeException()
            };

        DynamicGeometryAltitudeType _altType;

        public DynamicGeometryAltitudeType CurrentGeometryAltitudeType
        {
            get => _altType;
            // Always pushes the new type to the feature and reapplies the altitude rule, but calls
            // OnAltitudeTypeUpdated only when the value actually changed, so setting the same type
            // twice notifies subclasses once.
            set
            {
                var current = _altType;
                _altType = value;

                CurrentFeature?.SetAltitudeCalcType(_altType);
                RecalculateHasAlt();

                if (current != _altType)
                {
                    OnAltitudeTypeUpdated();
                }
            }
        }

        protected BaseFeatureObjectEditTool(NetworkFeatureCollection collectionOwner) : base(collectionOwner)
        {
        }

        public virtual void UpdateFeatureProperties()
        {
            if (CurrentFeature is null)
            {
                return;
            }

            CurrentFeature.UpdateFeatureProperties(GetFeatureProperties());
        }

        /// <summary>
        /// Each public edit passes CurrentIndex and the ring flag to its helper, then runs
        /// RecalculateHasAlt so listeners and the altitude flag follow the new positions.
        /// </summary>
        public virtual void RemoveCoordinateFromFeature()
        {
            RemoveCoordinateFromFeatureInternal(CurrentIndex, _ringMode);
            RecalculateHasAlt();
        }

        public virtual void InsertCoordinateIntoFeature(NetworkLocation newLocation)
        {
            InsertCoordinateIntoFeatureInternal(newLocation, CurrentIndex, _ringMode);
            RecalculateHasAlt();
        }

        public virtual void AddCoordinateToFeature(NetworkLocation newLocation)
        {
            AddCoordinateToFeatureInternal(newLocation, _ringMode);
            RecalculateHasAlt();
        }

        public virtual void EditCoordinateInFeature(NetworkLocation newLocation)
        {
            EditCoordinateInFeatureInternal(newLocation, CurrentIndex, _ringMode);
            RecalculateHasAlt();
        }

        /// <summary>
        /// Copies the feature's properties into the tool so later GetFeatureProperties calls start
        /// from them. An unknown geometry type throws only after CurrentFeature and the properties
        /// have already been replaced.
        /// </summary>
        public virtual void LoadFeatureForEditing(DynamicFeature feature)
        {
            CurrentFeature = feature;
            NameProperty = feature.Properties.NameProperty;
            ColorProperty = feature.Properties.ColorProperty;
            StrokeProperty = feature.Properties.StrokeProperty;
            AssetReferenceProperty = feature.Properties.AssetProperty;
            DescriptionProperty = feature.Properties.DescriptionProperty;

            switch (feature.Geometry.GeometryType)
            {
                case DynamicFeatureGeometryType.Point:
                    _ringMode = false;
                    break;

                case DynamicFeatureGeometryType.Line:
                    _ringMode = false;
                    break;

                case DynamicFeatureGeometryType.Polygon:
                    _ringMode = true;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            GeometryPositionCount = feature.Geometry.Positions.Length;
        }

        /// <summary>
        /// The default name follows the geometry type, so a Line with a blank NameProperty is named
        /// "Line". CurrentIndex ends on the last position: with three locations it is 2, and with
        /// none, -1 clamps to 0.
        /// </summary>
        public virtual DynamicFeature CreateFeature(
            IEnumerable<NetworkLocation> pointLocations,
            DynamicFeatureGeometryType geometryType)
        {
            var properties = GetFeatureProperties(DefaultFeatureName(geometryType));
            var geometry = new DynamicFeatureGeometry(pointLocations, geometryType);

            var feature = new DynamicFeature(new NativeFeature(properties, geometry));
            GeometryPositionCount = geometry.Positions.Length;
            LoadFeatureForEditing(feature);

            CurrentIndex = geometry.Positions.Length - 1;

            return feature;
        }

        /// <summary>
        /// Appends at the end, and in ring mode also writes the new location to index 0, so
        /// [A,B,C,A] plus X becomes [X,B,C,A,X].
        /// </summary>
        private void AddCoordinateToFeatureInternal(NetworkLocation newLocation, bool ringMode)
        {
            var feature = CurrentFeature;
            if (feature is null) return;
            var nativeLocations = feature.Geometry.Positions;
            nativeLocations.Add(in newLocation);
            GeometryPositionCount = nativeLocations.Length;

            if (!ringMode) return;
            EditCoordinateInFeatureInternal(newLocation, 0, false);
        }

        /// <summary>
        /// An index at or past the end falls back to the append path, which applies its own ring
        /// handling.
        /// </summary>
        private void InsertCoordinateIntoFeatureInternal(NetworkLocation newLocation, int index, bool ringMode)
        {
            var feature = CurrentFeature;
            if (feature is null) return;
            var nativeLocations = feature.Geometry.Positions;

            if (index >= nativeLocations.Length)
            {
                AddCoordinateToFeatureInternal(newLocation, ringMode);
                return;
            }

            // Opens one slot at index, then fills it.
            nativeLocations.InsertRange(index, 1);
            nativeLocations[index] = newLocation;
            GeometryPositionCount = nativeLocations.Length;

            // Only an insert at the start touches the closing slot: [A,B,C,A] with X at 0 becomes
            // [X,A,B,C,A], then the last slot is set to X.
            if (!ringMode || index != 0) return;

            var set = nativeLocations.Length - 1;
            EditCoordinateInFeatureInternal(newLocation, set, false);
        }

        /// <summary>
        /// In ring mode a write to the first or last slot is mirrored to the other. The mirrored
        /// call passes ringMode false, so it does not bounce back again.
        /// </summary>
        private void EditCoordinateInFeatureInternal(NetworkLocation newLocation, int locationIndex, bool ringMode)
        {
            var feature = CurrentFeature;
            if (feature is null) return;
            var nativeLocations = feature.Geometry.Positions;
            nativeLocations[locationIndex] = newLocation;

            if (!ringMode) return;

            var set = nativeLocations.Length - 1;

            if (locationIndex == 0)
            {
                EditCoordinateInFeatureInternal(newLocation, set, false);
                return;
            }

            if (locationIndex == set)
            {
                EditCoordinateInFeatureInternal(newLocation, 0, false);
            }
        }

        /// <summary>
        /// Returns early on an empty list.
        /// </summary>
        private void RemoveCoordinateFromFeatureInternal(int index, bool ringMode)
        {
            var feature = CurrentFeature;
            if (feature is null || feature.Geometry.Positions.Length == 0) return;

            var nativeLocations = feature.Geometry.Positions;

            nativeLocations.RemoveAt(index);
            GeometryPositionCount = nativeLocations.Length;

            // With fewer than two positions left, there is no separate first and last to pair.
            if (!ringMode || nativeLocations.Length < 2) return;

            // Removing the first makes the new first the closing value: [A,B,C,A] minus index 0 is
            // [B,C,A], then [B,C,B].
            if (index == 0)
            {
                nativeLocations[^1] = nativeLocations[0];
            }
            else if (index == nativeLocations.Length)
            {
                // An index equal to the new length means the old last was removed: [A,B,C,A] minus
                // index 3 is [A,B,C], then the first becomes C.
                nativeLocations[0] = nativeLocations[^1];
            }
        }

        /// <summary>
        /// Starts at -1 until a feature is loaded or created; after that it holds the position
        /// count as of the last change made through this tool.
        /// </summary>
        public int GeometryPositionCount { get; private set; } = -1;

        /// <summary>
        /// Called from the altitude setter only when the type changes.
        /// </summary>
        protected abstract void OnAltitudeTypeUpdated();

        /// <summary>
        /// Raises OnGeometryUpdated even when no feature is loaded. Auto lets the feature work out
        /// its own altitude flag; any other type forces the flag, true only for ForceOn.
        /// </summary>
        private void RecalculateHasAlt()
        {
            OnGeometryUpdated?.Invoke();
            var feature = CurrentFeature;
            if (feature is null) return;

            if (CurrentGeometryAltitudeType == DynamicGeometryAltitudeType.Auto)
            {
                feature.RecalculateHasAltitude();
                return;
            }

            feature.SetHasAltitude(
                CurrentGeometryAltitudeType ==
                DynamicGeometryAltitudeType.ForceOn);
        }

        /// <summary>
        /// Drops the feature reference and all OnGeometryUpdated subscribers.
        /// </summary>
        public virtual void Dispose()
        {
            CurrentFeature = null;
            OnGeometryUpdated = null;
        }
    }
}
