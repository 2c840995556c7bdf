/*
 * Lends out preallocated three-element float3 native arrays from a thread-safe stack. A separate
 * bag keeps every array the constructor made, so Dispose can free all of them, including ones
 * still lent out.
 */
using System.Collections.Concurrent;
using Unity.Collections;
using Unity.Mathematics;

namespace CalriNia.ARES.Systems.CollisionTools
{
    public class HandRejectionObjectPool
    {
        readonly ConcurrentStack<NativeArray<float3>> _nativeContainers = new ConcurrentStack<NativeArray<float3>>();
        readonly ConcurrentBag<NativeArray<float3>> _concurrentBag = new ConcurrentBag<NativeArray<float3>>();

        public HandRejectionObjectPool(int size)
        {
            for (var i = 0; i < size; i++)
            {
                // Persistent allocation with zeroed memory; these arrays live until Dispose is
                // called.
                var result = new NativeArray<float3>(3, Allocator.Persistent,
                    NativeArrayOptions.ClearMemory);

                _nativeContainers.Push(result);
                _concurrentBag.Add(result);
            }
        }

        public NativeArray<float3> Pop()
        {
            // When the stack is empty, TryPop yields a default NativeArray whose IsCreated is
            // false.
            _nativeContainers.TryPop(out var nativeObj);

            return nativeObj;
        }

        public void Push(NativeArray<float3> item)
        {
            _nativeContainers.Push(item);
        }

        public void Dispose()
        {
            foreach (var nativeArray in _concurrentBag)
            {
                if (nativeArray.IsCreated)
                {
                    nativeArray.Dispose();
                }
            }
        }
    }
}
