/*
 * Keeps a static registry of the enabled clipping side buttons, so other code can find the button
 * for a cross-section group without holding a scene reference. Each component adds itself in
 * OnEnable and removes itself in OnDisable. Disabled buttons therefore cannot be found. A lookup
 * returns the first match in registration order, or logs an error and returns null.
 */
using System.Collections.Generic;
using CalriNia.ARES.Input;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Core;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Localization.Components;
using UtilityBox;
using UtilityBox.MixedReality;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class ClippingSideButton : MonoBehaviour
    {
        [SerializeField] private CrossSectionGroupType _crossSectionGroup;
        [SerializeField] private LocalizeStringEvent _localizeStringEvent;
        public LocalizeStringEvent LocalizeStringEvent { get => _localizeStringEvent; set => _localizeStringEvent = value; }
        public CrossSectionGroupType CrossSectionGroup => _crossSectionGroup;

        /// <summary>
        /// Shared by every instance; an entry stays in the list only while its component is
        /// enabled.
        /// </summary>
        private static System.Collections.Generic.List<ClippingSideButton> clippingSideButtons = new System.Collections.Generic.List<ClippingSideButton>();

        private void OnEnable()
        {
            clippingSideButtons.AddIfNotExist(this);
        }
        private void OnDisable()
        {
            clippingSideButtons.RemoveIfExist(this);
        }

        /// <summary>
        /// Linear scan, so when two enabled buttons share a group the one registered earlier wins;
        /// callers must handle the null returned when no enabled button has the group.
        /// </summary>
        public static ClippingSideButton GetClippingSideButtonInstance(CrossSectionGroupType crossSectionGroup)
        {
            foreach (var clippingSideButton in clippingSideButtons)
            {
                if(clippingSideButton.CrossSectionGroup == crossSectionGroup)
                {
                    return clippingSideButton;
                }
            }
            
            Debug.LogError($"ClippingSideButton is null");
            return null;
        }
    }
}
