using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using _Absorber.Core.Services.Abstract;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Services.DataStore.Abstract
{
    /// <summary>
    /// Key/value store for IDataStoreItem rows, one table per item type. The DataStore service
    /// mirrors StateChanged as its own state.
    /// </summary>
    public interface IDataStoreProvider : Definition.IServiceProvider, IDisposable
    {
        event Action<ServiceState> StateChanged;

        /// <summary>
        /// Turns pruning of stored items of this type on or off.
        /// </summary>
        void SetPruningStateForType<T>(bool doPruning) where T : IDataStoreItem, new();

        UniTask AddItem<T>(T item) where T : IDataStoreItem, new();

        UniTask<T> GetItem<T>(string key) where T : IDataStoreItem, new();

        UniTask RemoveItem<T>(string key) where T : IDataStoreItem, new();

        UniTask<IEnumerable<T>> GetAllItems<T>() where T : IDataStoreItem, new();

        UniTask<IEnumerable<T>> GetAllItems<T>(Expression<Func<T, bool>> predicate) where T : IDataStoreItem, new();
    }
}
