/*
 * Serialized editor container that chooses the controller type and profile for the measurement
 * manager GUI. It then hands both to the base container's fields.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    [Serializable]
    public class MeasurementManagerGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field names when Unity loads
        /// existing assets.
        /// </summary>
        [ImplementsAttribute(typeof(IMeasurementManagerGUIController), TypeGrouping.ByNamespaceFlat)]
        [FormerlySerializedAs("_GUIController")]
        public SystemType MeasurementController;

        [FormerlySerializedAs("_GUIProfile")]
        public MeasurementManagerGUIProfile MeasurementProfile;

        /// <summary>
        /// Must run before the base container reads its fields, since they are only set here.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            _GUIController = MeasurementController;
            _GUIProfile = MeasurementProfile;
        }
    }
}
