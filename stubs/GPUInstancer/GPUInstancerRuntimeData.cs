// Stand-in for GPU Instancer's per-prototype runtime buffers (GPU instanced rendering plug-in): the instance matrices and variation buffers held in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerRuntimeData
    {
        public GPUInstancerRuntimeData(GPUInstancerPrefabPrototype prototype)
        {
            this.prototype = prototype;
        }

        public GPUInstancerPrefabPrototype prototype;
        public Matrix4x4[] instanceDataArray = Array.Empty<Matrix4x4>();
        public int bufferSize;
        public int instanceCount;
        public readonly Dictionary<string, Array> variationBuffers = new Dictionary<string, Array>();
    }
}
