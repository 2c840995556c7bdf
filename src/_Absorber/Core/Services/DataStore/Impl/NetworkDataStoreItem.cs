/*
 * Stores values that implement Netcode's INetworkSerializable as byte arrays in rows keyed by a
 * type-qualified string. GetDataStoreItem serializes a value into a row whose key is the type's
 * full name, an underscore and the caller's key, and ReadDataStoreItem turns such a row back into
 * a value. GenerateSearchPredicate builds a query that matches every row whose key starts with a
 * given type's prefix, so keys built with GenerateCacheKey are the ones it finds.
 */
using System;
using _Absorber.Core.Services.DataStore.Abstract;
using SQLite;
using Unity.Netcode;

namespace _Absorber.Core.Services.DataStore.Impl
{
    [Table(nameof(NetworkDataStoreItem))]
    public class NetworkDataStoreItem : IDataStoreItem
    {
        [PrimaryKey]
        [Unique]
        public string CacheKey { get; init; }

        public DateTime Time { get; set; }

        public byte[] NetworkDataSerialized { get; init; }
    }

    public static class DataStoreItemExtensions
    {
        /// <summary>
        /// Example: for type Foo.Bar and key "a1" the result is "Foo.Bar_a1", so the same input key
        /// used for two types gives two rows.
        /// </summary>
        public static string GenerateCacheKey<T>(string inputKey) where T : INetworkSerializable
        {
            return typeof(T).FullName + "_" + inputKey;
        }

        public static System.Linq.Expressions.Expression<Func<NetworkDataStoreItem, bool>>
            GenerateSearchPredicate<T>() where T : INetworkSerializable, new()
        {
            string compare = typeof(T).FullName + "_";
            // The prefix is captured as a constant so sqlite-net can turn StartsWith into a SQL
            // LIKE query.
            return x => x.CacheKey.StartsWith(compare);
        }
        
        public static NetworkDataStoreItem GetDataStoreItem<T>(T itemToStore, string cacheKey, int bufferSize = 1024) where T : INetworkSerializable, new()
        {
            using FastBufferWriter writer = new (bufferSize, Unity.Collections.Allocator.Persistent, int.MaxValue);
            // The writer can grow up to int.MaxValue bytes, so bufferSize only sets the first
            // allocation; the using statement frees the persistent native buffer.
            writer.WriteNetworkSerializable(ref itemToStore);
            byte[] data = writer.ToArray();

            string cacheKeyCompound = GenerateCacheKey<T>(cacheKey);
            // Time keeps its default here; SQLiteDataStoreProvider.AddItem stamps it when the row
            // is stored.
            return new NetworkDataStoreItem { CacheKey = cacheKeyCompound, NetworkDataSerialized = data };
        }
    

        public static T ReadDataStoreItem<T>(IDataStoreItem item) where T : INetworkSerializable, new()
        {
            if (item is not NetworkDataStoreItem networkDataStoreItem)
            {
                throw new ArgumentException("Item was not a NetworkDataStoreItem!");
            }
            // The reader needs an array to wrap, so a row without a payload is rejected before any
            // native allocation.
            if (networkDataStoreItem.NetworkDataSerialized == null)
            {
                throw new ArgumentNullException(nameof(item), "Item had null data!");
            }
            using FastBufferReader reader = new FastBufferReader(networkDataStoreItem.NetworkDataSerialized, Unity.Collections.Allocator.TempJob);
            // Reading starts at offset zero, which is where GetDataStoreItem wrote the value.
            reader.ReadNetworkSerializable(out T result);
            return result;
        }
    }
}
