// Stand-in for Unity's TMPro.TMP_Asset (TextMeshPro): base of TextMeshPro assets.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public int instanceID => GetInstanceID();
        public Material material;
    }
}
