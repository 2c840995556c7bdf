/*
 * Adds a localized display string to a bounds type option, so it can be created as an asset from
 * the Unity Create menu under the manipulation service entries.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Bounds Type Option (localized)",fileName = "LocalizedBoundsTypeOption", order = 49)]
    public class LocalizedBoundsTypeOption : BoundsTypeOption
    {
        [Tooltip("The localized string associated with this option")]
        public UnityEngine.Localization.LocalizedString LocalizedString;
    }
}
