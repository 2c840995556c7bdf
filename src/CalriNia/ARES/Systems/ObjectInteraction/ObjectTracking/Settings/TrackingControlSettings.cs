/*
 * Generic base for a selectable entry: a localized label and an icon, with the enum value it
 * stands for supplied by each subclass through Mode.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    [Serializable]
    public abstract class TrackingControlSettings<T> where T : Enum
    {
        [SerializeField]
        private LocalizedString _id;

        [SerializeField]
        private Texture2D _icon;
        
        public LocalizedString ID => _id;

        public Texture2D Icon => _icon;

        public abstract T Mode { get; }
    }
}
