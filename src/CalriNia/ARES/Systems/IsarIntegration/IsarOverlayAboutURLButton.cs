/*
 * A button on the About panel. Initialize sets the action run on click and sets the button's text
 * from a localized string.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayAboutURLButton : CalriNiaGUIElement
    {
        [SerializeField]
        private TMP_Text _urlButtonText;

        [SerializeField]
        private CalriNiaAction _urlButtonAction;

        /// <summary>
        /// Sets both the click action and the label, so any earlier action assigned to the button
        /// by this method is replaced.
        /// </summary>
        public void Initialize(Action action, LocalizedString localizedString)
        {
            _urlButtonAction.SetAction(action);
            AddLocaIDToLocalizedContent(_urlButtonText.gameObject, localizedString);
        }
    }
}
