// Stand-in for GPU Instancer's GPUInstancerPrefab (GPU instanced rendering plug-in): marks a GameObject as an instance of a prototype.
using UnityEngine;

namespace GPUInstancer
{
    public class GPUInstancerPrefab : MonoBehaviour
    {
        public GPUInstancerPrefabPrototype prefabPrototype = new GPUInstancerPrefabPrototype();
    }
}
