/*
 * Serializable settings for one overlay tab: its type key, icon, localized label and an optional
 * button prefab, where a null TabButton makes the window use the profile's default.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    [Serializable]
    public class TorviraOverlayTabDefinitionContainer
    {
        public TorviraOverlayTabType Type;
        public Sprite Icon;
        public LocalizedString LocalizedString;
        [Tooltip("Leave this empty, if this Tab uses the Default Tab Button.")]
        public TorviraOverlayWindowTabButton TabButton;
    }
}
