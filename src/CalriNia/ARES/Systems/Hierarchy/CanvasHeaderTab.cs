/*
 * Shows a header tab with a localized label and an icon sprite, and exposes its action read-only.
 * Each time the tab is enabled, a child RectTransformColliderFitter is switched on only until an
 * awaited Task.Yield resumes, then switched off. SetIconRotation turns only the icon, around its z
 * axis.
 */
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Header tab with a localized label and an icon. Its CalriNiaAction is exposed read-only.
    /// </summary>
    public class CanvasHeaderTab : CalriNiaGUIElement
    {
        [SerializeField]
        private GameObject _label;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private CalriNiaAction _calriNiaAction;

        public CalriNiaAction CalriNiaAction => _calriNiaAction;

        async void OnEnable()
        {
            // GetComponentInChildren also searches this GameObject and returns null when no fitter
            // exists, so the next line needs one to be present.
            var rectColliderFitter = GetComponentInChildren<Microsoft.MixedReality.Toolkit.UX.RectTransformColliderFitter>();
            rectColliderFitter.enabled = true;
            // Yielding gives the fitter time to run while enabled before it is turned off again,
            // so it does not keep running afterwards.
            await Task.Yield();
            rectColliderFitter.enabled = false;
        }

        public void UpdateTextAndIcon(LocalizedString localizedString, Sprite sprite)
        {
            AddLocaIDToLocalizedContent(_label, localizedString);
            _icon.sprite = sprite;
        }

        public void SetIconRotation(float rotation)
        {
            _icon.TryGetComponent<RectTransform>(out var rectTransform);
            // The rotation is in degrees about z; for example, 90 turns the icon a quarter turn
            // counter-clockwise in its local plane.
            rectTransform.localRotation = Quaternion.Euler(0, 0, rotation);
        }
    }
}
