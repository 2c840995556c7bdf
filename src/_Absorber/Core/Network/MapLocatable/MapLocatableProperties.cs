using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using MemoryPack;
using Sirenix.Serialization;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.Network.MapLocatable
{
	[AbsLog]
	public class MapLocatableProperties
	{
		public Action OnPropertiesUpdated;
		public Action OnSetDirty;

		/// <summary>
		/// Returns the live set, not a copy; use Clone for a detached copy.
		/// </summary>
		public MapLocatablePropertiesSerialized Properties => _properties;
		/// <summary>
		/// Counts applied updates from UpdateProperties only; suppressed updates and
		/// single-property changes do not count.
		/// </summary>
		public int      UpdateCount { get; private set; }

		private MapLocatablePropertiesSerialized _properties = new();

		#region Logger

		/// <summary>
		///     Cached logger instance.
		/// </summary>
		private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() =>
																					ZLog.GetLogger<MapLocatableProperties>());

		private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

		/// <summary>
		///     Reset lazy logger on domain reload.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			// Only replaces the logger if one was already created, so the next access after a
			// domain reload fetches a new one.
			if (_loggerLazy.IsValueCreated)
				_loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() =>
				{
					return ZLog.GetLogger<MapLocatableProperties>();
				});
		}

		#endregion

		/// <summary>
		/// Retrieves the first property of the specified type T.
		/// This method ignores the key, returning only the value of the first property that matches the type T.
		/// </summary>
		/// <typeparam name="T">The type of the property to retrieve. Must implement IMapLocatableProperty.</typeparam>
		/// <returns>The first property of type T, or null if no such property exists.</returns>
		public T GetValueOfProperty<T>() where T : class, IMapLocatableProperty
		{
			return _properties.GetValueOfProperty<T>();
		}


		/// <summary>
		/// Attempts to retrieve the first property of the specified type T from the stored properties dictionary.
		/// </summary>
		/// <typeparam name="T">The type of the property to retrieve. Must implement IMapLocatableProperty.</typeparam>
		/// <param name="property">When this method returns, contains the property of type T if found; otherwise, the default value for type T.</param>
		/// <returns>True if a property of type T was found; otherwise, false.</returns>
		public bool TryGetValueOfProperty<T>([NotNullWhen(true)] out T property) where T : class, IMapLocatableProperty
		{
			return _properties.TryGetValueOfProperty<T>(out property);
		}

		/// <summary>
		/// Checks if the properties dictionary contains a property of the specified type T.
		/// </summary>
		/// <typeparam name="T">The type of the property to check. Must implement IMapLocatableProperty.</typeparam>
		/// <returns>True if the dictionary contains a property of type T; otherwise, false.</returns>
		public bool HasProperty<T>() where T : class, IMapLocatableProperty
		{
			
			return _properties.HasProperty<T>();
		}

		/// <summary>
		/// Updates a property of a specified type in the internal property dictionary.
		/// This method removes any existing properties of the specified type before adding the new property,
		/// ensuring that only one property of each type exists in the dictionary.
		/// </summary>
		/// <typeparam name="T">The type of the property to update. Must implement IMapLocatableProperty.</typeparam>
		/// <param name="property">The new property value to set.</param>
		public void UpdateValueOfProperty<T>(T property) where T : class, IMapLocatableProperty
		{
			_properties.UpdateValueOfProperty<T>(property);
			// Raised after the set changes, so a listener that resends reads the new value.
			OnSetDirty?.Invoke();
		}

		public void SetDirty()
		{
			OnSetDirty?.Invoke();
		}

		public void ClearProperties()
		{
			// Listeners are cleared together with the data, so subscribers must attach again after
			// a clear.
			_properties    = new MapLocatablePropertiesSerialized();
			OnPropertiesUpdated = null;
			OnSetDirty          = null;
			UpdateCount         = 0;
		}

		public void UpdateProperties(MapPropertiesNetworkSerialized props, bool setDirty = true, bool suppressUpdate = false)
		{
			// The implicit conversion deserialises the bytes; empty or null data yields a fresh
			// empty set rather than null, so the null check only catches a payload that decodes to
			// null.
			MapLocatablePropertiesSerialized childProps = (MapLocatablePropertiesSerialized)props;

			if (childProps == null)
			{
				Logger.ZLogWarning($"Can not deserialize input var! Received {props.SerializedData?.Length ?? 0} bytes");
				return;
			}

			// The incoming set replaces the current one outright instead of being merged, so any
			// property missing from the payload is dropped.
			_properties = childProps;

			// Suppressing the update skips the listeners, the counter and the dirty signal alike;
			// only the stored data changes.
			if (suppressUpdate)
				return;

			OnPropertiesUpdated?.Invoke();

			UpdateCount++;
			
			// Passing false lets a caller apply data received from the network without asking for
			// it to be sent back out.
			if (!setDirty)
				return;
			
			OnSetDirty?.Invoke();
		}

		public MapLocatablePropertiesSerialized Clone()
		{
			// Round-trips through the byte form, so the result is a deep copy that shares no
			// dictionary or property objects with the live set.
			return (MapLocatablePropertiesSerialized)(MapPropertiesNetworkSerialized)_properties ?? new MapLocatablePropertiesSerialized();
		}
	}

	public struct MapPropertiesNetworkSerialized : INetworkSerializable, IEquatable<MapPropertiesNetworkSerialized>
	{
		public byte[] SerializedData = System.Array.Empty<byte>();

		public MapPropertiesNetworkSerialized(byte[] data)
		{
			SerializedData = data;
		}

		public static implicit operator MapLocatablePropertiesSerialized(MapPropertiesNetworkSerialized netProps)
		{
			if (netProps.SerializedData == null || netProps.SerializedData.Length == 0)
				return new MapLocatablePropertiesSerialized();

			return MemoryPackSerializer.Deserialize<MapLocatablePropertiesSerialized>(netProps.SerializedData);
		}

		public static implicit operator MapPropertiesNetworkSerialized(MapLocatablePropertiesSerialized baseProps)
		{
			return new MapPropertiesNetworkSerialized(MemoryPackSerializer.Serialize(baseProps));
		}

		public void NetworkSerialize<T>(BufferSerializer<T> serializer)
			where T : IReaderWriter
		{
			// Serialize the length first (needed for both read/write)
			var length = 0;
			// Only the writer knows the real length; the reader starts from zero and takes the
			// value read from the buffer.
			if (serializer.IsWriter) length = SerializedData?.Length ?? 0;

			serializer.SerializeValue(ref length);

			// Ensure array is initialized for reader
			if (serializer.IsReader)
			{
				// The length must be non-negative and fit in the remaining buffer
				if (length < 0 || !serializer.PreCheck(length))
					throw new OverflowException($"Invalid serialized data length {length}");

				// The reader always allocates a fresh array of the received length, so a zero
				// length leaves an empty array rather than null.
				SerializedData = new byte[length];
				if (length == 0) return;
			}

			// Serialize each byte
			if (SerializedData == null) return;
			// Bytes are written one at a time after the length prefix; reader and writer must keep
			// this same order.
			for (var i = 0; i < length; i++)
				serializer.SerializeValue(ref SerializedData[i]);
		}

		public bool Equals(MapPropertiesNetworkSerialized other)
		{
			// This compares array references, not contents, so two payloads with identical bytes
			// in separate arrays are unequal.
			return Equals(SerializedData, other.SerializedData);
		}

		public override bool Equals(object obj)
		{
			return obj is MapPropertiesNetworkSerialized other && Equals(other);
		}

		public override int GetHashCode()
		{
			// The hash follows the array reference, matching the reference comparison in Equals.
			return SerializedData?.GetHashCode() ?? 0;
		}

		public static bool operator ==(MapPropertiesNetworkSerialized left, MapPropertiesNetworkSerialized right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(MapPropertiesNetworkSerialized left, MapPropertiesNetworkSerialized right)
		{
			return !left.Equals(right);
		}
	}

	[Serializable]
	[MemoryPackable(GenerateType.Object)]
	public partial class MapLocatablePropertiesSerialized
	{
		/// <summary>
		/// MemoryPack needs the explicit include because the dictionary is private.
		/// </summary>
		[MemoryPackInclude]
		[OdinSerialize]
		private Dictionary<Type, IMapLocatableProperty> PropertyList { get; set; } = new();

		/// <summary>
		/// Retrieves the first property of the specified type T.
		/// This method ignores the key, returning only the value of the first property that matches the type T.
		/// </summary>
		/// <typeparam name="T">The type of the property to retrieve. Must implement IMapLocatableProperty.</typeparam>
		/// <returns>The first property of type T, or null if no such property exists.</returns>
		public T GetValueOfProperty<T>() where T : class, IMapLocatableProperty
		{
			// Search for the first property with a value of type T, regardless of key
			return PropertyList.Values.FirstOrDefault(x => x is T) as T;
		}


		/// <summary>
		/// Attempts to retrieve the first property of the specified type T from the stored properties dictionary.
		/// </summary>
		/// <typeparam name="T">The type of the property to retrieve. Must implement IMapLocatableProperty.</typeparam>
		/// <param name="property">When this method returns, contains the property of type T if found; otherwise, the default value for type T.</param>
		/// <returns>True if a property of type T was found; otherwise, false.</returns>
		public bool TryGetValueOfProperty<T>([NotNullWhen(true)] out T property) where T : class, IMapLocatableProperty
		{
			property = default(T);

			// Lookup is by exact key first; a property stored under a different key is not found
			// here even if GetValueOfProperty would return it.
			if (!HasProperty<T>())
				return false;

			property = GetValueOfProperty<T>();

			// A key may be present with a null value, in which case this still returns false.
			return property != null;
		}

		/// <summary>
		/// Checks if the properties dictionary contains a property of the specified type T.
		/// </summary>
		/// <typeparam name="T">The type of the property to check. Must implement IMapLocatableProperty.</typeparam>
		/// <returns>True if the dictionary contains a property of type T; otherwise, false.</returns>
		public bool HasProperty<T>() where T : class, IMapLocatableProperty
		{
			return PropertyList.ContainsKey(typeof(T));
		}

		/// <summary>
		/// Updates a property of a specified type in the internal property dictionary.
		/// This method removes any existing properties of the specified type before adding the new property,
		/// ensuring that only one property of each type exists in the dictionary.
		/// </summary>
		/// <typeparam name="T">The type of the property to update. Must implement IMapLocatableProperty.</typeparam>
		/// <param name="property">The new property value to set.</param>
		public void UpdateValueOfProperty<T>(T property) where T : class, IMapLocatableProperty
		{
			// Keyed by the generic argument, not the runtime type, so a subclass stored through a
			// base-type call lives under the base-type key.
			PropertyList[typeof(T)] = property;
		}
	}

	[MemoryPackUnion(0, typeof(MapLocatableNameProperty))]
	[MemoryPackUnion(1, typeof(MapLocatableColorProperty))]
	[MemoryPackUnion(2, typeof(MapLocatableImageUrlProperty))]
	[MemoryPackUnion(3, typeof(MapLocatableCountProperty))]
	[MemoryPackUnion(4, typeof(MapLocatableActiveFeatureProperty))]
	[MemoryPackUnion(5, typeof(MapLocatableVideoStreamProperty))]
	[MemoryPackUnion(6, typeof(MapLocatableIdentificationProperty))]
	[MemoryPackUnion(7, typeof(MapLocatableDescriptionProperty))]
	[MemoryPackable(GenerateType.Object)]
	public partial interface IMapLocatableProperty
	{
	}

	[Serializable]
	[MemoryPackable(GenerateType.Object)]
	public partial class MapLocatableNameProperty : IMapLocatableProperty
	{
		[OdinSerialize]
		public string Name { get; set; }
	}

	[Serializable]
	[MemoryPackable(GenerateType.Object)]
	public partial class MapLocatableColorProperty : IMapLocatableProperty
	{
		[OdinSerialize]
		public Color Color { get; set; }
	}
}
