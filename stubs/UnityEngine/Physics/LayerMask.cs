// Stand-in for Unity's UnityEngine.LayerMask (core module): a bit mask of layers; layer names are the host's (defaults as in a new project).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
        }

        [SerializeField] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>Host side: names a layer (Unity's tag manager).</summary>
        public static void SetLayerName(int layer, string name) { if (layer >= 0 && layer < 32) s_Names[layer] = name; }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
