/*
 * Swaps a renderer between per-component copies of source materials and carries the current main
 * texture across. Each source gets one copy, made on first use and cached by source, which
 * SetMaterial assigns to the renderer. SetMaterialTexture writes through sharedMaterial, and
 * OnDestroy frees the copies.
 */
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Visual
{
    [AbsLog]
    public partial class MaterialTextureController : MonoBehaviour
    {
        private static System.Lazy<ILogger> _loggerLazy = new(() =>
            ZLog.GetLogger<MaterialTextureController>());

        [SerializeField] private Renderer targetRenderer = null;
        /// <summary>
        /// Keyed by the source material given to SetMaterial; the dictionary throws on a null key.
        /// </summary>
        private readonly Dictionary<Material, Material> _materialDict = new();
        private Material _currentMaterial = null;

        private void Awake()
        {
            SetMaterial(targetRenderer.sharedMaterial);
        }

        /// <summary>
        /// Only the copies in the dictionary are destroyed. SetMaterialTexture writes to the
        /// current copy, so it creates no extra instance.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var mat in _materialDict.Values)
            {
                if(Application.isPlaying)
                    Destroy(mat);
                else
                    DestroyImmediate(mat);
            }
        }

        public void SetMaterialTexture(Texture texture)
        {
            targetRenderer.sharedMaterial.mainTexture = texture;
        }

        public void SetMaterial(Material material)
        {
            Texture lastMainText = null;
            // Example: on A with texture T, SetMaterial(B) clears T from A's copy and puts it on
            // B's copy. Switching back to A reuses A's cached copy and moves T back.
            if (_currentMaterial != null && _materialDict.TryGetValue(_currentMaterial, out var matMain))
            {
                lastMainText = matMain.mainTexture;
                matMain.mainTexture = null;
            }
            

            if (!_materialDict.ContainsKey(material))
            {
                var mat = new Material(material);
                _materialDict.Add(material, mat);
            }

            _currentMaterial = material;
            targetRenderer.material = _materialDict[_currentMaterial];
            if (lastMainText != null)
                targetRenderer.sharedMaterial.mainTexture = lastMainText;
        }
    }
}
