/*
 * Remembers a renderer's shared materials at Awake so they can be restored later. It also forwards
 * a reset of the whole owning model through the back-reference that AresModel assigns in its
 * Start.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresModelRenderer : MonoBehaviour
    {
        private Renderer _renderer;
        private Material[] _originalSharedMaterials;
        private Color _originalMaterialColor;
        private AresModel _aresModel;

        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
            // Captured before any material swap, so restoring returns the materials present at
            // Awake.
            _originalSharedMaterials = _renderer.sharedMaterials;
        }

        public void SetAresModel(AresModel aresModel)
        {
            _aresModel = aresModel;
        }

        public void ResetRendererMaterial()
        {
            _renderer.sharedMaterials = _originalSharedMaterials;
        }

        public void ResetAresModelMaterial()
        {
            // Needs SetAresModel to have been called, which AresModel does in Start.
            _aresModel.ResetToOriginalMaterial();
        }
    }
}
