/*
 * Displays one header tab. The label is bound to a localized string through the base GUI element,
 * and the icon is shown on a 3D mesh renderer, a UI image, or both, depending on which references
 * are assigned. The header classes toggle HighlightedBackground to mark the selected tab.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UtilityBox;


namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    /// <summary>
    /// Holds relevant information about a header tab (may be used header styles)
    /// </summary>
    public class HeaderTab : CalriNiaGUIElement
    {

        [SerializeField] private GameObject _label;
        [SerializeField]
        [Tooltip("Optional, Either use renderer or image")]
        private MeshRenderer _renderer;
        [SerializeField]
        [Tooltip("Optional, Either use renderer or image")]
        private Image _image;

        public GameObject HighlightedBackground;
        private Sprite _sprite;

        /// <summary>
        /// The shader property ID is cached once, so texture updates skip a string-based lookup.
        /// </summary>
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        /// <summary>
        /// This searches the children on every access rather than caching the result.
        /// </summary>
        public Interactable HeaderInteractable => GetComponentInChildren<Interactable>();

        public void UpdateLabelAndTexture(LocalizedString label, Texture2D texture)
        {
            AddLocaIDToLocalizedContent(_label, label);

            // Icon
            // -- 3D Icon
            if (_renderer != null)
            {
                // Accessing material gives this renderer its own material instance, so the texture
                // change does not reach other renderers that share the original material.
                _renderer.material.SetTexture(MainTex, texture);
            }

            // -- UI Icon
            if (_image != null)
            {
                // A new sprite is built from the texture on every update and kept in _sprite.
                _sprite = TextureUtil.GetSpriteFromTexture(texture);
                _image.sprite = _sprite;
            }
        }
    }
}
