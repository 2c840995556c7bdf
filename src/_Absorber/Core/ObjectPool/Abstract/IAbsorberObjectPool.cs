/*
 * Extends Unity's IObjectPool with fetch and release events and a used-object count that
 * implementers supply.
 */
using System;
using UnityEngine.Pool;

namespace _Absorber.Core.ObjectPool.Abstract
{
    public interface IAbsorberObjectPool<T> : IObjectPool<T>, IDisposable where T : class
    {
        event Action Released;
        event Action Fetched;
        int UsedSize => GetUsedObjectsCount();

        protected int GetUsedObjectsCount();
    }
}
