using System;
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.CollisionTools
{
    /// <summary>
    /// A generic object pool. T type us used.
    ///
    /// You can pop items out of it or put items back inside. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObjectPool<T>
    {
        /// <summary>
        /// Last in, first out: the most recently released object is handed out first.
        /// </summary>
        private readonly Stack<T> _pool;

        private Func<T> _getObject;

        /// <summary>
        /// Initializes a new instance of the ObjectPool class with a specified function to generate objects and pre-generate a specified number of objects.
        /// </summary>
        /// <param name="getObject">The function used to generate objects.</param>
        /// <param name="size">The number of objects to pre-generate and store in the pool.</param>
        public ObjectPool(Func<T> getObject, int size)
        {
            _getObject = getObject;
            _pool = new Stack<T>();

            // With size zero or less, the loop does not run and the pool starts empty.
            for (var i = 0; i < size; i++)
            {
                var obj = getObject.Invoke();
                _pool.Push(obj);
            }
        }

        /// <summary>
        /// Retrieves an object from the pool if available, otherwise generates a new one using the provided function.
        /// </summary>
        /// <returns>An object of type T.</returns>
        public T Get()
        {
            if (_pool.Count > 0)
            {
                return _pool.Pop();
            }

            // Objects made here are not tracked. Releasing them later grows the pool with no upper
            // limit.
            return _getObject.Invoke();
        }

        /// <summary>
        /// Releases the obj back to the pool. 
        /// </summary>
        /// <param name="obj"></param>
        public void Release(T obj)
        {
            // There is no duplicate check, so releasing the same object twice lets Get hand it out
            // twice.
            _pool.Push(obj);
        }

        /// <summary>
        /// Clears all items from the pool. 
        /// </summary>
        public void Dispose()
        {
            // Only drops the references and does not dispose the items. Get still works afterwards
            // through the factory.
            _pool.Clear();
        }
    }
}
