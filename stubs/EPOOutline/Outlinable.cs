// Stand-in for EPOOutline's Outlinable (outline rendering plug-in): the outline settings of an object and its renderers; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace EPOOutline
{
    [ExecuteAlways]
    public class Outlinable : MonoBehaviour
    {
        [System.Serializable]
        public class OutlineProperties
        {
            public bool Enabled = true;
            public Color Color = Color.yellow;
            public float DilateShift = 1f;
            public float BlurShift = 1f;
            public SerializedPass FillPass = new SerializedPass();
        }

        public ComplexMaskingMode ComplexMaskingMode = ComplexMaskingMode.None;
        public OutlinableDrawingMode DrawingMode = OutlinableDrawingMode.Normal;
        public int OutlineLayer;
        public RenderStyle RenderStyle = RenderStyle.Single;

        public OutlineProperties OutlineParameters { get; } = new OutlineProperties();
        public OutlineProperties FrontParameters { get; } = new OutlineProperties();
        public OutlineProperties BackParameters { get; } = new OutlineProperties();

        /// <summary>
        /// This list holds renderers directly, whereas EPOOutline's OutlineTargets holds
        /// OutlineTarget entries that each wrap a renderer.
        /// </summary>
        public List<Renderer> OutlineTargets { get; } = new List<Renderer>();

        /// <summary>Adds the renderers under this object that match <paramref name="mode"/>.</summary>
        public void AddAllChildRenderersToRenderingList(RenderersAddingMode mode = RenderersAddingMode.All)
        {
            OutlineTargets.Clear();
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
            {
                var kind = renderer is MeshRenderer ? RenderersAddingMode.MeshRenderer
                    : renderer is SkinnedMeshRenderer ? RenderersAddingMode.SkinnedMeshRenderer
                    : RenderersAddingMode.Others;
                if (mode == RenderersAddingMode.All || (mode & kind) != 0) OutlineTargets.Add(renderer);
            }
        }
    }
}
