/*
 * Swaps a sprite, and optionally a label, to match the on/off state a checkbox button link reports
 * after each click. The click handler is attached only while this component is enabled, so clicks
 * made while it is disabled leave the visuals unchanged until the next click.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.MRTK2App.UI.Toggle
{
    [AbsLog]
    public class MRTKSpriteToggle : MonoBehaviour
    {
        [SerializeField] MrtkCheckboxButtonLink button;
        [SerializeField] SpriteRenderer buttonRenderer;
        [SerializeField, Tooltip("The icon that will be used for the On state")]
        private Sprite toggleOnIcon = null;
        [SerializeField, Tooltip("The icon that will be used for the Off state")]
        private Sprite toggleOffIcon = null;

        [SerializeField] private TMP_Text textLabel = null;
        [SerializeField] private string toggleOnLabel;
        [SerializeField] private string toggleOffLabel;
        
        void OnEnable()
        {
            button.OnButtonClick += Toggle;
        }

        void OnDisable()
        {
            button.OnButtonClick -= Toggle;
        }

        /// <summary>
        /// isToggled is the state the button link reads after its click, so the visuals follow that
        /// state rather than tracking one of their own.
        /// </summary>
        private void Toggle(bool isToggled)
        {
            buttonRenderer.sprite = isToggled ? toggleOnIcon : toggleOffIcon;
            // The label is optional; with no text component assigned, only the sprite changes.
            if (textLabel != null)
            {
                textLabel.text = isToggled ? toggleOnLabel : toggleOffLabel;
            }
        }
    }
}
