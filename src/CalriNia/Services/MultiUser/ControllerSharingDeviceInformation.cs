/*
 * One serializable pairing of a device model with the ControllerSync prefab to instantiate for it.
 */
namespace CalriNia.Services.MultiUser
{
    using System;
    using CalriNia.VeldeLin.Definitions.PlatformProvider;
    using UnityEngine;
    using UnityEngine.Serialization;

    [Serializable]
    public class ControllerSharingDeviceInformation
    {
        /// <summary>
        /// Lets assets saved under either older field name still load their prefab reference into
        /// this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_controllerImplementation")]
        [FormerlySerializedAs("_controller")]
        private ControllerSync _controllerSync;

        [SerializeField]
        private DeviceModel _deviceModel = DeviceModel.HoloLens_2;

        public DeviceModel DeviceModel => _deviceModel;

        public ControllerSync ControllerSync => _controllerSync;
    }
}
