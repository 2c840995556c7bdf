/*
 * Tints this object's material light blue while it is being manipulated and back to white
 * afterwards.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class ColorChange : MonoBehaviour
    {
        private MeshRenderer _meshRenderer;
        private Material _material;
        
        private void Awake()
        {
            _meshRenderer = GetComponent<MeshRenderer>();
            // Works on a copy of the material, so the tint changes only this renderer and not the
            // shared asset.
            _material = new Material(_meshRenderer.material);
            _meshRenderer.material = _material;
        }

        public void OnManipulationStart()
        {
            // Same value as ACCENT_1 in ColorPalette.
            _material.color = new Color(.5254902f,.7254902f, .9058824f);
        }

        public void OnManiplulationEnd()
        {
           _material.color = new Color(1, 1, 1);
        }
    }
}
