/*
 * Bundles a feature id, its display properties and its geometry into one network-serializable
 * value. Identity rests on the id alone: Equals and GetHashCode ignore everything else, and
 * StrictEquals adds only a geometry comparison. The struct treats the geometry as something it
 * owns. Assigning a new geometry through the property or ReplaceGeometry disposes a valid old one
 * by default, and Dispose releases the current one.
 */
using System;
using MemoryPack;
using Microsoft.Maps.Unity;
using Unity.Collections;
using Unity.Netcode;
using Utf8StringInterpolation;
using _Absorber.Core.Utility;

namespace _Absorber.Core.Maps.Features.Network
{
    [System.Serializable]
    public struct NativeFeature : INetworkSerializable, INetworkSizeable, IEquatable<NativeFeature>, IDisposable
    {
        private DynamicFeatureId _featureId;
        private DynamicFeatureProperties _featureProperties;
        private DynamicFeatureGeometry _featureGeometry;
        public DynamicFeatureId FeatureId => _featureId;
        
        public DynamicFeatureProperties FeatureProperties
        {
            get => _featureProperties;
            set => _featureProperties = value;
        }

        public DynamicFeatureGeometry FeatureGeometry
        {
            get => _featureGeometry;
            set => ReplaceGeometry(value);                        
        }

        /// <summary>
        /// Creates a fresh id. Properties and geometry are left at their default values.
        /// </summary>
        public NativeFeature()
        {
            _featureId = new DynamicFeatureId();
        }
        public NativeFeature(long id)
        {
            _featureId = new DynamicFeatureId(id);
        }

        /// <summary>
        /// The geometry is assigned through the property setter, so ReplaceGeometry runs against
        /// the default field. Disposal happens there only if IsValid reports true.
        /// </summary>
        public NativeFeature(DynamicFeatureProperties properties, DynamicFeatureGeometry geometry)
        {
            _featureId = new DynamicFeatureId();
            FeatureProperties = properties;
            FeatureGeometry = geometry;
        }

        /// <summary>
        /// Wire order is id, properties, geometry, and readers depend on this order.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref _featureId);
            serializer.SerializeValue(ref _featureProperties);
            serializer.SerializeValue(ref _featureGeometry);            
        }
        
        public void UpdateFeatureProperties(DynamicFeatureProperties properties)
        {
            _featureProperties = properties;
        }
        
        /// <summary>
        /// Pass false when the old geometry must stay usable elsewhere after the swap. With true,
        /// only geometry whose IsValid is true is disposed.
        /// </summary>
        public void ReplaceGeometry(DynamicFeatureGeometry newGeometry, bool disposeOldGeom = true)
        {
            if (disposeOldGeom && _featureGeometry.IsValid)
            {
                _featureGeometry.Dispose();
            }
            _featureGeometry = newGeometry;
        }

        /// <summary>
        /// These internal helpers change the stored geometry field directly.
        /// </summary>
        internal void RecalculateHasAltitude()
        {
            _featureGeometry.RecalculateHasAltitude();
        }

        internal void SetHasAltitude(bool hasAltitude)
        {
            _featureGeometry.HasAltitude = hasAltitude;
        }
        internal void SetAltitudeCalcType(DynamicGeometryAltitudeType calcType)
        {
            _featureGeometry.AltitudeCalcType = calcType;
        }
        internal void SetSurfaceOffset(float surfaceOffset)
        {
            _featureGeometry.SurfaceOffset = surfaceOffset;
        }
        
        /// <summary>
        /// Compares ids only. Two features with the same id but different names or shapes count as
        /// equal.
        /// </summary>
        public bool Equals(NativeFeature other)
        {
            return _featureId.Equals(other._featureId);
        }
        
        /// <summary>
        /// Adds a geometry comparison to the id check, but properties are still not compared.
        /// </summary>
        public bool StrictEquals(NativeFeature other)
        {
            return Equals(other) && FeatureGeometry.Equals(other.FeatureGeometry);
        }

        public override bool Equals(object obj)
        {
            return obj is NativeFeature other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_featureId);
        }

        public readonly int SizeOf()
        {
            return _featureId.SizeOf() + _featureProperties.SizeOf() + _featureGeometry.SizeOf();
        }

        /// <summary>
        /// Disposes the geometry without the IsValid check that ReplaceGeometry performs.
        /// </summary>
        public void Dispose()
        {
            _featureGeometry.Dispose();
        }
    }
}
