using System;
using _Absorber.Core.Utility.MathUtils;
using Microsoft.Geospatial;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network.Primatives
{
	/// <summary>
	/// A struct to store the location of a remote tileset to attach a client to.
	/// </summary>
	[Serializable]
	public struct NetworkedTilesetData : INetworkSerializable, IEquatable<NetworkedTilesetData>
	{
		public string tilesetName; // The name of the tileset.
		public string tilesetUrl; // The URL of the tileset.

		// location

		public double TilesetEcefX, TilesetEcefY, TilesetEcefZ;
		public LLBounds Longitude_bounds; // Longitude bounds of the tileset.
		public LLBounds Latitude_bounds; // Latitude bounds of the tileset.
		public LLBounds Height_bounds; // Height bounds of the tileset.
		LatLonAlt _lla;

		public LatLonAlt LatLonAlt {
			get {
				// The cached value is filled lazily; because this is a struct, the cache only
				// sticks on the copy the getter runs on. A non-zero ECEF sum takes priority over
				// the bounds.
				if (_lla == default && TilesetEcefX + TilesetEcefY + TilesetEcefZ != 0) { _lla = ConversionHelper.EcefToLatLonAlt(TilesetEcefX, TilesetEcefY, TilesetEcefZ); }
				else if (_lla == default) {
					// Bounds are stored in radians and converted to degrees here, while height is
					// used as stored.
					var lat     = Latitude_bounds.Average() * Mathf.Rad2Deg;
					var lon     = Longitude_bounds.Average() * Mathf.Rad2Deg;
					var height  = Height_bounds.Average();
					_lla = new LatLonAlt(lat, lon, height);

					// With all-default bounds there is no location to derive, so the ECEF fields
					// stay zero.
					if (_lla == default) return _lla;
					// The ECEF fields are back-filled from the bounds, so the next read takes the
					// first branch.
					var ecef = _lla.LlaToEcef();
					TilesetEcefX = ecef[0]; TilesetEcefY = ecef[1]; TilesetEcefZ = ecef[2];
				}
				
				return _lla;
			}
			private set {}
		}

		public Vector3 translationOffset;
		public Vector3 rotationOffsetEuler;
		public float ssMult;
		public bool hideTileset;
		public NetworkDate modelDate;

		float _modelScale;
		public Vector3 ModelScale
		{
			get {
				// A scale of zero or below, including an unset field, reads as 1.
				float s = _modelScale > 0f ? _modelScale : 1f;
				return new Vector3(s, s, s);
			}
			// Only the x component is kept, so the scale is always uniform.
			set => _modelScale = value.x > 0f ? value.x : 1f;
		}

		public bool hasNoTexture;
		
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            string name = tilesetName ?? string.Empty, url = tilesetUrl ?? string.Empty;
            serializer.SerializeValue(ref name);
            serializer.SerializeValue(ref url);
            if (serializer.IsReader) { tilesetName = name; tilesetUrl = url; }

            serializer.SerializeValue(ref TilesetEcefX);
            serializer.SerializeValue(ref TilesetEcefY);
            serializer.SerializeValue(ref TilesetEcefZ);
            serializer.SerializeValue(ref translationOffset);
            serializer.SerializeValue(ref rotationOffsetEuler);

            serializer.SerializeValue(ref ssMult);
            serializer.SerializeValue(ref hideTileset);

            // The fields from here on are read only if enough bytes remain, so shorter payloads
            // still load with defaults. New fields must be appended after these, in this order.
            if (serializer.IsReader && !serializer.PreCheck(4 * sizeof(float))) Latitude_bounds = default;
            else serializer.SerializeValue(ref Latitude_bounds);

            if (serializer.IsReader && !serializer.PreCheck(4 * sizeof(float))) Longitude_bounds = default;
            else serializer.SerializeValue(ref Longitude_bounds);

            if (serializer.IsReader && !serializer.PreCheck(4 * sizeof(float))) Height_bounds = default;
            else serializer.SerializeValue(ref Height_bounds);

            if (serializer.IsReader && !serializer.PreCheck(sizeof(long))) modelDate = default;
            else serializer.SerializeValue(ref modelDate);

            // A missing scale defaults to 1 rather than 0, matching the ModelScale getter.
            if (serializer.IsReader && !serializer.PreCheck(sizeof(float))) _modelScale = 1;
            else serializer.SerializeValue(ref _modelScale);

            if (serializer.IsReader && !serializer.PreCheck(sizeof(bool))) hasNoTexture = false;
            else serializer.SerializeValue(ref hasNoTexture);
        }

        /// <summary>
        /// Merges the NetworkStruct object with another NetworkStruct object.
        /// </summary>
        /// <param name="other">The NetworkStruct object to merge with.</param>
        /// <remarks>
        /// This method updates the current NetworkStruct object by assigning the properties of the other object to the corresponding properties of the current object.
        /// If a property value in the current object is null or 0, it will be replaced with the corresponding property value from the other object.
        /// </remarks>
        public void Merge(NetworkedTilesetData other) {
			// Zero or null counts as unset, so a real zero coordinate or multiplier is overwritten
			// by the other value. hideTileset, hasNoTexture and the model scale are never merged.
			if (tilesetName == null) { tilesetName = other.tilesetName; }
			if (tilesetUrl == null) { tilesetUrl = other.tilesetUrl; }
			if (TilesetEcefX == 0) { TilesetEcefX = other.TilesetEcefX; }
			if (TilesetEcefY == 0) { TilesetEcefY = other.TilesetEcefY; }
			if (TilesetEcefZ == 0) { TilesetEcefZ = other.TilesetEcefZ; }
			if (Longitude_bounds == default) { Longitude_bounds = other.Longitude_bounds; }
			if (Latitude_bounds  == default) { Latitude_bounds  = other.Latitude_bounds; }
			if (Height_bounds == default) { Height_bounds = other.Height_bounds; }
			if (translationOffset == default) { translationOffset = other.translationOffset; }
			if (rotationOffsetEuler == default) { rotationOffsetEuler = other.rotationOffsetEuler; }
			if (ssMult == 0) { ssMult = other.ssMult; }
			if (!modelDate.HasDate()) { modelDate = other.modelDate; }
		}

        /// <summary>
        /// Identity is the name and URL only, so two entries for the same tileset with different
        /// placement compare equal.
        /// </summary>
        public bool Equals(NetworkedTilesetData other) => tilesetName == other.tilesetName && tilesetUrl == other.tilesetUrl;

        public override int GetHashCode() => HashCode.Combine(tilesetName, tilesetUrl);

		public override string ToString()
		{
			return (
					$"NetworkStruct {{ " +
					$"tilesetName = {tilesetName}, tilesetUrl = {tilesetUrl}, hideTileset = {hideTileset}, " +
					$"TilesetEcefX = {TilesetEcefX}, TilesetEcefY = {TilesetEcefY}, TilesetEcefZ = {TilesetEcefZ}, " +
					$"Longitude_bounds = {Longitude_bounds}, Latitude_bounds = {Latitude_bounds}, Height_bounds = {Height_bounds}, " +
					$"translationOffset = {translationOffset}, rotationOffsetEuler = {rotationOffsetEuler}, " +
					$"ssMult = {ssMult}, modelDate = {modelDate}, modelScale = {_modelScale} }}"
					);
		}
	}
}
