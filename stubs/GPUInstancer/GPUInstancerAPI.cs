// Stand-in for GPU Instancer's GPUInstancerAPI (GPU instanced rendering plug-in): keeps the instance matrices and variation arrays the callers hand over; nothing is drawn.
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace GPUInstancer
{
    public static class GPUInstancerAPI
    {
        public static List<GPUInstancerManager> GetActiveManagers() => new List<GPUInstancerManager>(GPUInstancerManager.ActiveManagers);

        public static void InitializeWithMatrix4x4Array(GPUInstancerManager prefabManager, GPUInstancerPrefabPrototype prototype, Matrix4x4[] matrix4x4Array)
        {
            var data = prefabManager.GetRuntimeData(prototype);
            data.instanceDataArray = (Matrix4x4[])matrix4x4Array.Clone();
            data.bufferSize = matrix4x4Array.Length;
            data.instanceCount = matrix4x4Array.Length;
        }

        public static void UpdateVisibilityBufferWithNativeArray(GPUInstancerManager prefabManager, GPUInstancerPrefabPrototype prototype,
            NativeArray<Matrix4x4> matrixArray, int arrayStartIndex, int bufferStartIndex, int count)
        {
            var data = prefabManager.GetRuntimeData(prototype);
            if (data.instanceDataArray.Length < bufferStartIndex + count)
            {
                var grown = new Matrix4x4[bufferStartIndex + count];
                Array.Copy(data.instanceDataArray, grown, data.instanceDataArray.Length);
                data.instanceDataArray = grown;
            }
            for (var i = 0; i < count; i++) data.instanceDataArray[bufferStartIndex + i] = matrixArray[arrayStartIndex + i];
            data.bufferSize = data.instanceDataArray.Length;
        }

        public static void DefinePrototypeVariationBuffer<T>(GPUInstancerManager prefabManager, GPUInstancerPrefabPrototype prototype, string bufferName)
        {
            var data = prefabManager.GetRuntimeData(prototype);
            if (!data.variationBuffers.ContainsKey(bufferName)) data.variationBuffers[bufferName] = Array.Empty<T>();
        }

        public static void DefineAndAddVariationFromArray<T>(GPUInstancerManager prefabManager, GPUInstancerPrefabPrototype prototype, string bufferName, T[] variationArray)
        {
            prefabManager.GetRuntimeData(prototype).variationBuffers[bufferName] = (T[])variationArray.Clone();
        }

        /// <summary>Copies <paramref name="count"/> items (0 = all from the start index) into the named variation buffer.</summary>
        public static void UpdateVariationFromArray<T>(GPUInstancerManager prefabManager, GPUInstancerPrefabPrototype prototype, string bufferName,
            T[] variationArray, int arrayStartIndex = 0, int bufferStartIndex = 0, int count = 0)
        {
            var data = prefabManager.GetRuntimeData(prototype);
            if (count <= 0) count = variationArray.Length - arrayStartIndex;
            var target = data.variationBuffers.TryGetValue(bufferName, out var existing) && existing is T[] typed ? typed : Array.Empty<T>();
            if (target.Length < bufferStartIndex + count) Array.Resize(ref target, bufferStartIndex + count);
            Array.Copy(variationArray, arrayStartIndex, target, bufferStartIndex, count);
            data.variationBuffers[bufferName] = target;
        }
    }
}
