/*
 * Holds a feature's shape as a geometry type and a native list of network locations, together with
 * an altitude flag, an altitude mode and a rendering surface offset, and sends all of these
 * through Unity Netcode. Each constructor allocates the list with Allocator.Persistent, so the
 * owner must call Dispose. Copies of the struct share one list, so the list must be disposed
 * exactly once. HasAltitude follows AltitudeCalcType unless that is Auto; in that case
 * RecalculateHasAltitude derives the flag from the stored altitudes. SizeOf gives a byte estimate
 * from the number of positions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Core.Maps.Features.Network
{
    /// <summary>
    /// A default instance has no list: IsValid is false, and NetworkSerialize allocates a list when
    /// it reads into such an instance.
    /// </summary>
    [Serializable]
    public struct DynamicFeatureGeometry : INetworkSerializable, IDisposable, IEquatable<DynamicFeatureGeometry>, INetworkSizeable
    {
        /// <summary>
        /// The type of geometry.
        /// </summary>
        DynamicFeatureGeometryType _geoType;

        /// <summary>
        /// If this feature has altitude data.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        bool _hasAltitude;
        public DynamicFeatureGeometryType GeometryType
        {
            readonly get => _geoType;
            set => _geoType = value;
        }

        /// <summary>
        /// A non-Auto AltitudeCalcType overrides the stored flag: ForceOn gives true and any other
        /// non-Auto value gives false.
        /// </summary>
        public bool HasAltitude {
            get {
                if (_hasAltCalcType != DynamicGeometryAltitudeType.Auto)
                    return _hasAltCalcType == DynamicGeometryAltitudeType.ForceOn;

                return _hasAltitude;
            }
            internal set => _hasAltitude = value;
        }

        /// <summary>
        /// Auto lets the stored flag decide; this mode is read on every HasAltitude call and by
        /// RecalculateHasAltitude.
        /// </summary>
        DynamicGeometryAltitudeType _hasAltCalcType;

        public DynamicGeometryAltitudeType AltitudeCalcType {
            get => _hasAltCalcType;
            internal set => _hasAltCalcType = value;
        }

        /// <summary>
        /// The geospatial locations of a given object.
        /// </summary>
        NativeList<NetworkLocation> _dataArray;
        /// <summary>
        /// Returns a handle to the same list the struct owns, so changes made through it alter this
        /// geometry.
        /// </summary>
        public NativeList<NetworkLocation> Positions => _dataArray;

        /// <summary>
        /// False for a default-constructed struct, which has no list.
        /// </summary>
        public bool IsValid => _dataArray.IsCreated;

        /// <summary>
        /// Alignment hint for geometry (offset from ground in meters).
        /// </summary>
        /// <remarks>
        /// <para>Used only for rendering, positions should be adjusted prior to setting</para>
        /// </remarks>
        float _surfaceOffset;
        
        const float DefaultSurfaceOffset = 0f;


        /// <summary>
        /// Alignment hint for geometry (offset from ground in meters).
        /// </summary>
        /// <remarks>
        /// <para>Used only for rendering, positions should be adjusted prior to setting</para>
        /// </remarks>
        public float SurfaceOffset { get => _surfaceOffset;
            internal set => _surfaceOffset = value;
        }

        /// <summary>
        /// Strictly used for deserialization
        /// </summary>
        /// <param name="hasAltitude"></param>
        public DynamicFeatureGeometry(bool hasAltitude = true)
        {
            _geoType = DynamicFeatureGeometryType.Point;
            _surfaceOffset = DefaultSurfaceOffset;
            _hasAltCalcType = DynamicGeometryAltitudeType.Auto;
            _hasAltitude = hasAltitude;

            // Starts as an empty point with room for one location, ready for NetworkSerialize to
            // fill.
            _dataArray = new NativeList<NetworkLocation>(1, Allocator.Persistent);
        }


        public DynamicFeatureGeometry(NetworkLocation position, bool hasAltitude = true, float surfaceOffset = 0f)
        {
            _hasAltCalcType = DynamicGeometryAltitudeType.Auto;
            _hasAltitude = hasAltitude;
            _surfaceOffset = surfaceOffset;

            GeometryType = DynamicFeatureGeometryType.Point;
            // A single-point geometry that holds the one given location.
            _dataArray = new NativeList<NetworkLocation>(1, Allocator.Persistent) { position };
        }

        /// <summary>
        /// Copies positions in order into a list that starts with capacity 10 and grows as needed;
        /// for example, 25 positions end with a length of 25.
        /// </summary>
        public DynamicFeatureGeometry(IEnumerable<NetworkLocation> positions, DynamicFeatureGeometryType geoType = DynamicFeatureGeometryType.Line, bool hasAltitude = true, float surfaceOffset = 0f)
        {
            _hasAltCalcType = DynamicGeometryAltitudeType.Auto;
            _hasAltitude = hasAltitude;
            _surfaceOffset = surfaceOffset;

            GeometryType = geoType;
            _dataArray = new NativeList<NetworkLocation>(10, Allocator.Persistent);

            foreach (var position in positions)
            {
                _dataArray.Add(position);
            }
        }

        public DynamicFeatureGeometry(NativeList<NetworkLocation> listPointer, DynamicFeatureGeometryType geoType = DynamicFeatureGeometryType.Line, bool hasAltitude = true, float surfaceOffset = 0f)
        {
            _hasAltCalcType = DynamicGeometryAltitudeType.Auto;
            _hasAltitude = hasAltitude;
            _surfaceOffset = surfaceOffset;

            GeometryType = geoType;
            // Capacity equals the source length, so AddRangeNoResize fits exactly; the data is
            // copied, and the caller still owns and must dispose its own list.
            _dataArray = new NativeList<NetworkLocation>(listPointer.Length, Allocator.Persistent);
            _dataArray.AddRangeNoResize(listPointer);
        }

        /// <inheritdoc/>
        [GenerateSerializationForType(typeof(NativeList<NetworkLocation>))]
        public void NetworkSerialize<T>(BufferSerializer<T> serializer)
            where T : IReaderWriter
        {
            // Order on the wire: altitude flag, altitude mode, surface offset, geometry type, then
            // positions; both ends must use this order.
            serializer.SerializeValue(ref _hasAltitude);
            serializer.SerializeValue(ref _hasAltCalcType);
            serializer.SerializeValue(ref _surfaceOffset);

            var geoType = GeometryType;
            serializer.SerializeValue(ref geoType);
            GeometryType = geoType;

            // When reading into a default struct there is no list yet, so one is allocated for the
            // serializer to fill; the GenerateSerializationForType attribute has Netcode generate
            // the code for NativeList<NetworkLocation>.
            if (!_dataArray.IsCreated)
            {
                _dataArray = new NativeList<NetworkLocation>(10, Allocator.Persistent);
            }

            serializer.SerializeValue(ref _dataArray);
        }

        /// <summary>
        /// Recalculate the HasAltitude flag, case by case.
        /// </summary>
        internal void RecalculateHasAltitude()
        {
            // Only Auto mode derives the flag; forced modes keep the stored value, which
            // HasAltitude ignores anyway.
            if (_hasAltCalcType != DynamicGeometryAltitudeType.Auto)
                return;
            
            _hasAltitude = false;
            for (var i = 0; i < _dataArray.Length; i++)
            {
                // Any altitude of exactly 0 leaves the flag false and stops the scan: altitudes
                // 12, 0, 5 give false at the second entry, 12 and 7 give true, and an empty list
                // gives true.
                if (_dataArray[i].Altitude == 0)
                    return;
            }
            
            _hasAltitude = true;
        }
        
        public void Dispose()
        {
            // The IsCreated check makes disposing a default struct do nothing.
            if (Positions.IsCreated)
                Positions.Dispose();
        }
        public bool Equals(DynamicFeatureGeometry other)
        {
            // Equal when both refer to the same list or when ArraysEqual reports matching
            // contents; type, altitude and offset are not compared.
            return _dataArray.Equals(other._dataArray) || _dataArray.ArraysEqual(ref other._dataArray);
        }

        public override bool Equals(object obj)
        {
            return obj is DynamicFeatureGeometry other && Equals(other);
        }

        public override int GetHashCode()
        {
            return _dataArray.GetHashCode();
        }

        /// <summary>
        /// A fixed 6, plus the in-memory size of the NativeList struct, plus 10 per position: 3
        /// positions give 6 plus that size plus 30, and an empty or missing list adds nothing.
        /// </summary>
        public readonly int SizeOf()
        {
            var arraySize = 0;
            var dataArray = _dataArray;
            if (dataArray.IsCreated && !dataArray.IsEmpty)
            {
                arraySize = _dataArray.Length * 10;
            }

            return 6
                   + Unity.Collections.LowLevel.Unsafe.UnsafeUtility.SizeOf<NativeList<NetworkLocation>>()
                   + arraySize;
        }
    }
}
