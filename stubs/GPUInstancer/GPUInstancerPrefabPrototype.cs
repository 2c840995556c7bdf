// Stand-in for GPU Instancer's GPUInstancerPrefabPrototype (GPU instanced rendering plug-in): identifies one instanced prefab.
using System;
using UnityEngine;

namespace GPUInstancer
{
    [Serializable]
    public class GPUInstancerPrefabPrototype
    {
        public GameObject prefabObject;
    }
}
