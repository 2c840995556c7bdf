// Stand-in for GPU Instancer's GPUInstancerManager (GPU instanced rendering plug-in): the manager component base, listed while enabled; no GPU work.
using System.Collections.Generic;
using UnityEngine;

namespace GPUInstancer
{
    public abstract class GPUInstancerManager : MonoBehaviour
    {
        internal static readonly List<GPUInstancerManager> ActiveManagers = new List<GPUInstancerManager>();

        /// <summary>Buffers registered per prototype: matrices and named variation arrays.</summary>
        internal readonly Dictionary<GPUInstancerPrefabPrototype, GPUInstancerRuntimeData> RuntimeData = new Dictionary<GPUInstancerPrefabPrototype, GPUInstancerRuntimeData>();

        public bool isInitialized { get; protected set; }

        public virtual void Awake()
        {
            isInitialized = true;
        }

        public virtual void OnEnable()
        {
            if (!ActiveManagers.Contains(this)) ActiveManagers.Add(this);
        }

        public virtual void OnDisable()
        {
            ActiveManagers.Remove(this);
        }

        internal GPUInstancerRuntimeData GetRuntimeData(GPUInstancerPrefabPrototype prototype)
        {
            if (!RuntimeData.TryGetValue(prototype, out var data))
            {
                data = new GPUInstancerRuntimeData(prototype);
                RuntimeData[prototype] = data;
            }
            return data;
        }
    }
}
