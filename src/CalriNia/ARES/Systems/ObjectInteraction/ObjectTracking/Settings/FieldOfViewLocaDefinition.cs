/*
 * Pairs a serialized CameraFieldOfView value, exposed as Mode, with the localized label and icon
 * held by the generic base.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    [Serializable]
    public class FieldOfViewLocaDefinition : TrackingControlSettings<CameraFieldOfView>
    {
        [SerializeField]
        private CameraFieldOfView _mode;
        public override CameraFieldOfView Mode => _mode;
    }
}
