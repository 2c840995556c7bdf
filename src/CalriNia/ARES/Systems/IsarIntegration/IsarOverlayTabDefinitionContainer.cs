using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// One tab's type, icon and label. The window finds a tab by its Type. A null TabButton falls back to the profile's
    /// default button.
    /// </summary>
    [Serializable]
    public class IsarOverlayTabDefinitionContainer
    {
        public IsarOverlayTabType Type;
        public Sprite Icon;
        public LocalizedString LocalizedString;
        [Tooltip("Leave this empty, if this Tab uses the Default Tab Button.")]
        public IsarOverlayWindowTabButton TabButton;
    }
}
