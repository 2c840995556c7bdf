// Stand-in for Unity's UnityEngine.RenderingLayerMask (core module): a bit mask of rendering layers named by the host.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RenderingLayerMask
    {
        static readonly string[] s_Names = new string[32];

        /// <summary>
        /// Layers 1 to 31 stay unnamed until the host calls SetLayerName, so until then
        /// NameToRenderingLayer and GetMask find only Default, while Unity takes the names from the
        /// render pipeline settings.
        /// </summary>
        static RenderingLayerMask() { s_Names[0] = "Default"; }

        [SerializeField] uint m_Bits;

        public uint value { get => m_Bits; set => m_Bits = value; }

        public static RenderingLayerMask defaultRenderingLayerMask => new RenderingLayerMask { m_Bits = 1 };

        public static implicit operator uint(RenderingLayerMask mask) => mask.m_Bits;
        public static implicit operator RenderingLayerMask(uint bits) => new RenderingLayerMask { m_Bits = bits };
        public static implicit operator int(RenderingLayerMask mask) => (int)mask.m_Bits;
        public static implicit operator RenderingLayerMask(int bits) => new RenderingLayerMask { m_Bits = (uint)bits };

        /// <summary>Host side: names a rendering layer (the project's render pipeline settings).</summary>
        public static void SetLayerName(int layer, string name) { if (layer >= 0 && layer < 32) s_Names[layer] = name; }

        public static string RenderingLayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        public static int NameToRenderingLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }

        public static uint GetMask(params string[] renderingLayerNames)
        {
            uint mask = 0;
            foreach (var n in renderingLayerNames ?? Array.Empty<string>())
            {
                int layer = NameToRenderingLayer(n);
                if (layer >= 0) mask |= 1u << layer;
            }
            return mask;
        }

        public static int GetDefinedRenderingLayerCount()
        {
            int n = 0;
            foreach (var s in s_Names) if (s != null) n++;
            return n;
        }
    }
}
