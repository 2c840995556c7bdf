/*
 * Pairs a serialized ModelSnappingMode value, exposed as Mode, with the localized label and icon
 * held by the generic base.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    [Serializable]
    public class SnappingLocaDefinition : TrackingControlSettings<ModelSnappingMode>
    {
        [SerializeField]
        private ModelSnappingMode _mode;
        public override ModelSnappingMode Mode => _mode;
    }
}
