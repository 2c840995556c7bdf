using System;

namespace _Absorber.Core.Services.DataStore.Abstract
{
    /// <summary>
    /// One stored row: its key and when it was saved. Each implementing type gets its own table.
    /// </summary>
    public interface IDataStoreItem
    {
        string CacheKey { get; }

        /// <summary>
        /// Set by the store when the item is saved.
        /// </summary>
        DateTime Time { get; set; }
    }
}
