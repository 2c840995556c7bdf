// Stand-in for Unity's UnityEngine.Renderer (core module): materials, bounds and render settings of a drawable component; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_SharedMaterials = new Material[0];
        bool m_InstancedMaterials;
        bool m_Enabled = true;
        MaterialPropertyBlock m_Block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        internal override void CopyEngineStateFrom(Component source)
        {
            base.CopyEngineStateFrom(source);
            m_InstancedMaterials = false;
            m_Block = m_Block?.Copy();
        }
        /// <summary>
        /// This depends only on the enabled flag and the GameObject being active, while Unity
        /// reports whether any camera actually sees the renderer, so an object outside every view
        /// still counts as visible here.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public bool forceRenderingOff { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool staticShadowCaster { get; set; }
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public int rendererPriority { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public bool isPartOfStaticBatch => false;
        public int lightmapIndex { get; set; } = -1;
        public int realtimeLightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; }
        public Transform probeAnchor { get; set; }
        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;
        public Matrix4x4 worldToLocalMatrix => transform.worldToLocalMatrix;

        /// <summary>Bounds of what this renderer draws in its own space (a mesh's bounds for mesh renderers).</summary>
        internal virtual Bounds LocalDrawBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Bounds localBounds { get => m_LocalBoundsOverride ?? LocalDrawBounds; set => m_LocalBoundsOverride = value; }
        Bounds? m_LocalBoundsOverride;
        Bounds? m_BoundsOverride;

        public Bounds bounds
        {
            get => m_BoundsOverride ?? Collider.TransformBounds(transform.localToWorldMatrix, localBounds);
            set => m_BoundsOverride = value;
        }

        public void ResetBounds() => m_BoundsOverride = null;
        public void ResetLocalBounds() => m_LocalBoundsOverride = null;

        public Material sharedMaterial
        {
            get => m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            set
            {
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials = (Material[])m_SharedMaterials.Clone();
                m_SharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_SharedMaterials.Clone();
            set => m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        void Instantiate()
        {
            if (m_InstancedMaterials) return;
            m_InstancedMaterials = true;
            m_SharedMaterials = m_SharedMaterials.Select(m =>
            {
                if (m == null) return null;
                var copy = new Material(m);
                copy.name = m.name + " (Instance)";
                return copy;
            }).ToArray();
        }

        /// <summary>The renderer's own copy of its first material (made on first use, as in Unity).</summary>
        public Material material
        {
            get
            {
                if (m_SharedMaterials.Length == 0) return null;
                Instantiate();
                return m_SharedMaterials[0];
            }
            set
            {
                sharedMaterial = value;
                m_InstancedMaterials = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Instantiate();
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                m_InstancedMaterials = true;
            }
        }

        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_SharedMaterials); }
        public void SetMaterials(List<Material> materials) => this.materials = materials.ToArray();
        public void SetSharedMaterials(List<Material> materials) => sharedMaterials = materials.ToArray();

        public bool HasPropertyBlock() => m_Block != null && !m_Block.isEmpty;

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties?.Copy();
        /// <summary>
        /// The material index is ignored, so one block is shared by every material slot, while
        /// Unity keeps a separate block for each index; GetPropertyBlock with an index below
        /// likewise returns that one block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => SetPropertyBlock(properties);

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            m_Block?.CopyTo(dest);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) => GetPropertyBlock(dest);
    }
}
