using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Pool;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Core.ObjectPool
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Abstract;

    /// <summary>
    /// Generic implementation of the Absorber ObjectPool
    /// This ObjectPool maintains a list of 'inactive' T objects and a Dictionary of 'active' T objects. T objects
    /// are created automatically when used up to the pool limit or until this is exceeded, or they can be exclusively
    /// created manually.
    /// </summary>
    [AbsLog]
    public partial class ObjectPool<T> : IAbsorberObjectPool<T> where T : class
    {
        /// <summary>
        /// Normally created/stored as POOLED
        /// </summary>
        protected readonly List<T> Pool;
        /// <summary>
        /// Whenever a pool object is used, it should be stored as an 'in-use' object, which includes objects created manually outside of this pool
        /// </summary>
        protected readonly Dictionary<T, bool> UsedObjects;
        /// <summary>
        /// Null when built with the size-only constructor, in which case CreateNewObject falls back
        /// to Activator.CreateInstance.
        /// </summary>
        private readonly Func<T>? _factory;
        
        /// <summary>
        /// Lock on pool objects
        /// </summary>
        private SpinLock _lock;
        
        /// <summary>
        /// How many inactive objects are available to take
        /// </summary>
        public int CountInactive => Pool.Count;

        /// <summary>
        /// If pool is low on objects and a new one is needed a new object will be created.
        /// </summary>
        /// <param name="initialSize">The initial size of the pool</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ObjectPool(int initialSize = 0)
        {
            if (initialSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(initialSize), "Cannot set pool initial size to a negative number!");
            }
            Pool = new List<T>(initialSize);
            UsedObjects = new Dictionary<T, bool>(initialSize);
            // SpinLock is a mutable struct, so this field must never be readonly or copied; a copy
            // would lock separately.
            _lock = new SpinLock();
        }

        /// <summary>
        /// Create a pool with a base/initial size of objects created with a custom factory function.
        /// The factory function is used when the pool requires more objects but has ran out of objects
        /// </summary>
        /// <param name="initialSize">How many objects should the pool spawn with</param>
        /// <param name="factory">Function for making the next one when pool runs out of the initial objects</param>
        public ObjectPool(int initialSize, Func<T> factory) : this(initialSize)
        {
            _factory = factory;

            for (var i = 0; i < initialSize; i++)
            {
                var pooledObj = factory();
                // A null from the factory stops pre-filling at once, leaving fewer than
                // initialSize objects in the pool.
                if(pooledObj == null) return;
                Pool.Add(pooledObj);
            }
        }

        /// <summary>
        /// Grab an object from the pool:<br/>
        /// 1) If there are objects in the pool it will take objects first<br/>
        /// 2) If the pool is empty it will generate a new object<br/>
        /// 3) objects are tracked as active pool objects (in use)
        /// </summary>
        /// <returns></returns>
        public virtual T? Get()
        {
            var lockTaken = false;
            try
            {
                _lock.Enter(ref lockTaken);
                T? item = null;
                if (Pool.Count > 0)
                {
                    // Taking from the end of the list avoids shifting elements, so the most
                    // recently released object is reused first.
                    item = Pool[^1];
                    Pool.RemoveAt(Pool.Count - 1);
                }
                else
                {
                    // CreateNewObject runs while the spin lock is held, so a slow factory or
                    // Instantiate blocks every other thread that is waiting.
                    item = CreateNewObject();
                    // The indexer throws ArgumentNullException on a null key, so a null from
                    // CreateNewObject fails here before the null check below.
                    UsedObjects[item] = true;
                }

                if (item != null)
                {
                    UsedObjects[item] = true;
                }
                if (item == null)
                {
                    Logger.ZLogError($"Pool item was null");
                    return null;
                }

                // Fetched is raised while the lock is held; a handler that calls back into this
                // pool on the same thread would deadlock, because SpinLock is not reentrant.
                Fetched?.Invoke();
                return item;
            }
            finally
            {
                if (lockTaken)
                {
                    _lock.Exit();
                }
            }
        }

        /// <summary>
        /// Get an object from the pool (out parameter) as used in methods like var obj = pool.Get(out var outobj) 
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public PooledObject<T> Get(out T v)
        {
            // The returned PooledObject is default, so disposing it does not release v.
            v = Get()!;
            return default;
        }

        /// <summary>
        /// Marks when a pool object has been returned to the pool
        /// </summary>
        public event Action Released;

        /// <summary>
        /// Marks when a pool object is fetched from the pool
        /// </summary>
        public event Action Fetched;
        
        /// <summary>
        /// Release an object (and its 'in-use' object parameters) from the pool, allowing it to be stored in the inactive object pool.<br/>
        /// 1) this removes the object from the 'in use' list<br/>
        /// 2) this puts the object back into the inactive objects pool
        /// </summary>
        /// <param name="obj"></param>
        public virtual void Release(T? obj)
        {
            var lockTaken = false;
            try
            {
                _lock.Enter(ref lockTaken);
                //(unlikely) If we provided a null object reference then return
                if (obj == null) return;
                //Is the object marked as in-use?
                if(!UsedObjects.TryGetValue(obj, out var usedObject) || !usedObject) return;
                // The key is kept with the value false, so UsedObjects counts every object ever
                // handed out, not just the live ones.
                UsedObjects[obj] = false;
                Pool.Add(obj);
                Released?.Invoke();
            }
            finally
            {
                if (lockTaken)
                {
                    _lock.Exit();
                }
            }
        }
        
        /// <summary>
        /// Method to call when no longer using the instance of this class. This will dispose of all created
        /// objects whether they are in-use or inactive.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
        
        /// <summary>
        /// Is used by this class to create new objects when needed. This method should
        /// be implemented if you want to use a pattern where objects need initialization before
        /// use.
        /// </summary>
        /// <returns></returns>
        protected virtual T CreateNewObject()
        {
            // Falls back to a parameterless constructor; a T without one throws here.
            return _factory?.Invoke() ?? (T)Activator.CreateInstance(typeof(T));
        }

        /// <summary>
        /// Remove the object from the pool. Usually destroy/release.
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void RemoveObject(T obj)
        {
            if (obj is IDisposable disposable)
                disposable.Dispose();
        }

        /// <summary>
        /// Clears all created objects and resets the pool to its original state. This
        /// will also call Dispose on all pool objects that inherit from IDisposable.
        /// </summary>
        public virtual void Clear()
        {
            var lockTaken = false;
            try
            {
                _lock.Enter(ref lockTaken);
                // In-use objects are removed too, so anything still held by callers is disposed or
                // destroyed under them.
                foreach (var obj in Pool)
                {
                    RemoveObject(obj);
                }
                foreach (var obj in UsedObjects.Keys)
                {
                    RemoveObject(obj);
                }

                Pool.Clear();
                UsedObjects.Clear();
            }
            finally
            {
                if (lockTaken)
                {
                    _lock.Exit();
                }
            }
        }

        int IAbsorberObjectPool<T>.GetUsedObjectsCount()
        {
            return UsedObjects.Count;
        }
    }
}
