using System;
using Newtonsoft.Json;
using _Absorber.Core.Services.DataStore.Abstract;
using SQLite;

namespace _Absorber.Infrastructure.Maps.Services
{
    [Table(nameof(ModelTileMetaData))]
    public class ModelTileMetaData : IDataStoreItem
    {
        /// <summary>
        /// The cache key is the row identity, so saving the same key again refers to the same row.
        /// </summary>
        [PrimaryKey, Unique] public string CacheKey { get; set; }

        // when the model tile was saved
        public DateTime Time { get; set; }

        /// <summary>
        /// Holds the serialized tilesetdata for reference
        /// </summary>
        public byte[] TilesetDataSerialized { get; set; }
    }
}
