/*
 * Wraps native GeoJSON features for managed code. DynamicFeature owns one NativeFeature, reads its
 * id, properties and geometry through it, and forwards property and altitude edits to it.
 * DynamicFeatureCollection keys these wrappers by id in sorted order, and DynamicFeatureComparer
 * gives them value equality for hashed collections. Disposing a DynamicFeature disposes the native
 * feature it holds.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    public class DynamicFeatureCollection : SortedList<DynamicFeatureId, DynamicFeature>
    {
        /// <summary>
        /// Returns null when no feature has this id, where the indexer would throw instead.
        /// </summary>
        public DynamicFeature? GetFeatureById(DynamicFeatureId id)
        {
            return this.GetValueOrDefault(id);
        }

        /// <summary>
        /// Hides SortedList.Add so the key always comes from the feature's own Id; a second feature
        /// with an id already present makes the base list throw ArgumentException.
        /// </summary>
        new public void Add(DynamicFeature feature)
        {
            base.Add(feature.Id, feature);
        }
    }
    
    [Serializable]
    public class DynamicFeature : IEquatable<DynamicFeature>, IEquatable<NativeFeature>, IDisposable
    {
        private NativeFeature _feature;
        public NativeFeature Feature => _feature;

        public DynamicFeatureId Id => Feature.FeatureId;
        public DynamicFeatureProperties Properties => Feature.FeatureProperties;
        public DynamicFeatureGeometry Geometry => Feature.FeatureGeometry;

        public DynamicFeature(NativeFeature feature)
        {
            _feature = feature;
        }

        /// <summary>
        /// Replaces the held native feature. The old one is disposed when its positions buffer is a
        /// different allocation from the new feature's, or when its id differs. When it shares both
        /// the buffer and the id, it is replaced without disposal, so the memory the new feature
        /// now uses stays allocated.
        /// </summary>
        public unsafe void UpdateFeature(NativeFeature feature)
        {
            if ((IntPtr)_feature.FeatureGeometry.Positions.GetUnsafePtr() !=
                (IntPtr)feature.FeatureGeometry.Positions.GetUnsafePtr())
            {
                _feature.Dispose();
            }
            if (this._feature.FeatureId != feature.FeatureId)
            {
                this._feature.Dispose();
            }
            this._feature = default;
            this._feature = feature;
        }

        public void UpdateFeatureProperties(DynamicFeatureProperties properties)
        {
            _feature.UpdateFeatureProperties(properties);
        }

        public void RecalculateHasAltitude()
        {
            _feature.RecalculateHasAltitude();
        }

        public void SetHasAltitude(bool hasAltitude)
        {
            _feature.SetHasAltitude(hasAltitude);
        }

        public void SetAltitudeCalcType(DynamicGeometryAltitudeType calcType)
        {
            _feature.SetAltitudeCalcType(calcType);
        }

        public void SetSurfaceOffset(float surfaceOffset)
        {
            _feature.SetSurfaceOffset(surfaceOffset);
        }

        public bool Equals(DynamicFeature other)
        {
            return this.Feature.Equals(other.Feature);
        }

        public bool Equals(NativeFeature other)
        {
            return this.Feature.Equals(other);
        }

        public void Dispose()
        {
            this.Feature.Dispose();
        }
    }
    
    public class DynamicFeatureComparer : IEqualityComparer<DynamicFeature>
    {
        /// <summary>
        /// Two nulls count as equal and a null never equals a non-null, so x.Equals is only reached
        /// with both arguments present.
        /// </summary>
        public bool Equals(DynamicFeature x, DynamicFeature y)
        {
            return (
                (x != null && y != null && x.Equals(y)) ||
                (x == null && y == null)
                );
        }

        public int GetHashCode(DynamicFeature obj)
        {
            return obj.Feature.GetHashCode();
        }
    }
}
