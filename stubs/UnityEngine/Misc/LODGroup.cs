// Stand-in for Unity's UnityEngine.LODGroup and LOD (core module): levels of detail as data; ForceLOD enables the renderers of the chosen level.
using System;

namespace UnityEngine
{
    public class LODGroup : Component
    {
        LOD[] m_LODs = new LOD[0];

        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;
        public int lodCount => m_LODs.Length;
        public LODFadeMode fadeMode { get; set; }
        public bool animateCrossFading { get; set; }
        public bool enabled { get; set; } = true;
        public static float crossFadeAnimationDuration { get; set; } = 0.5f;

        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();

        public void SetLODs(LOD[] lods) => m_LODs = lods == null ? new LOD[0] : (LOD[])lods.Clone();

        /// <summary>
        /// Empty, so size and localReferencePoint stay as set.
        /// </summary>
        public void RecalculateBounds() { }

        public void ForceLOD(int index)
        {
            // Toggles each renderer's enabled flag, which Unity leaves alone; a negative index
            // turns every renderer back on.
            for (int i = 0; i < m_LODs.Length; i++)
                foreach (var r in m_LODs[i].renderers ?? new Renderer[0])
                    if (r != null) r.enabled = index < 0 || i == index;
        }
    }

    [Serializable]
    public struct LOD
    {
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }

        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
    }

    public enum LODFadeMode { None = 0, CrossFade = 1, SpeedTree = 2 }
}
