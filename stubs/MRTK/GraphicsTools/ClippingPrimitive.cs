// Stand-in for Microsoft.MixedReality.GraphicsTools.ClippingPrimitive: a clipping shape that writes its shader properties into the
// renderers it clips each frame (values are kept; nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.GraphicsTools
{
    [ExecuteAlways]
    public abstract class ClippingPrimitive : MonoBehaviour
    {
        public enum Side
        {
            Inside = 1,
            Outside = -1,
        }

        [SerializeField]
        protected List<Renderer> renderers = new List<Renderer>();

        [SerializeField]
        protected Side clippingSide = Side.Inside;

        private readonly Dictionary<Renderer, MaterialPropertyBlock> propertyBlocks = new Dictionary<Renderer, MaterialPropertyBlock>();
        private int clippingSideID;
        private bool initialized;

        public Side ClippingSide
        {
            get => clippingSide;
            set => clippingSide = value;
        }

        protected abstract string Keyword { get; }

        protected abstract string ClippingSideProperty { get; }

        public bool IsKeywordOn { get; private set; }

        public void AddRenderer(Renderer renderer)
        {
            if (renderer != null && !renderers.Contains(renderer))
            {
                renderers.Add(renderer);
            }
        }

        /// <summary>
        /// autoDestroyMaterial is ignored here; MRTK can also release the material instance it made
        /// for the renderer.
        /// </summary>
        public void RemoveRenderer(Renderer renderer, bool autoDestroyMaterial = true)
        {
            renderers.Remove(renderer);
            propertyBlocks.Remove(renderer);
        }

        public void ClearRenderers(bool autoDestroyMaterial = true)
        {
            renderers.Clear();
            propertyBlocks.Clear();
        }

        public IEnumerable<Renderer> GetRenderersCopy() => new List<Renderer>(renderers);

        protected virtual void Awake()
        {
            EnsureInitialized();
        }

        protected virtual void OnEnable()
        {
            EnsureInitialized();
            ToggleClippingFeature(true);
        }

        protected virtual void OnDisable()
        {
            ToggleClippingFeature(false);
        }

        protected virtual void LateUpdate()
        {
            UpdateRenderers();
        }

        protected virtual void Initialize()
        {
            clippingSideID = Shader.PropertyToID(ClippingSideProperty);
        }

        /// <summary>
        /// Fills one property block per renderer but never applies it, so shaders see nothing; MRTK
        /// writes each block back with Renderer.SetPropertyBlock.
        /// </summary>
        protected void UpdateRenderers()
        {
            EnsureInitialized();
            BeginUpdateShaderProperties();
            foreach (Renderer renderer in renderers)
            {
                if (renderer == null)
                {
                    continue;
                }

                if (!propertyBlocks.TryGetValue(renderer, out MaterialPropertyBlock block))
                {
                    block = new MaterialPropertyBlock();
                    propertyBlocks.Add(renderer, block);
                }

                block.SetFloat(clippingSideID, (float)clippingSide);
                UpdateShaderProperties(block);
            }

            EndUpdateShaderProperties();
        }

        protected virtual void BeginUpdateShaderProperties()
        {
        }

        protected virtual void EndUpdateShaderProperties()
        {
        }

        protected abstract void UpdateShaderProperties(MaterialPropertyBlock materialPropertyBlock);

        protected abstract void UpdateShaderProperties(Material material);

        /// <summary>
        /// Only records the flag; MRTK also switches the Keyword shader keyword on the clipped
        /// renderers' materials.
        /// </summary>
        protected void ToggleClippingFeature(bool keywordOn)
        {
            IsKeywordOn = keywordOn;
        }

        private void EnsureInitialized()
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
        }
    }
}
