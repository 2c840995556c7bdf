/*
 * Inspector-editable asset that maps device models to controller prefabs.
 * ControllerSharingSubService picks the first ControllerSetup entry whose model flags include the
 * requested device, and falls back to DefaultControllerSetup when none match.
 */
namespace CalriNia.Services.MultiUser
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(
    menuName = "CalriNia/Services/Multi-User Service/Controller Sharing Device Configuration",
    fileName = "CalriNiaControllerSharingDeviceConfiguration",
    order = 43)]
    public class ControllerSharingDeviceConfiguration : ScriptableObject
    {
        /// <summary>
        /// Used for any device model that has no matching list entry.
        /// </summary>
        [SerializeField]
        private ControllerSharingDeviceInformation _defaultControllerSetup;

        [SerializeField]
        private List<ControllerSharingDeviceInformation> _controllerSetup = new List<ControllerSharingDeviceInformation>();

        public List<ControllerSharingDeviceInformation> ControllerSetup => _controllerSetup;

        public ControllerSharingDeviceInformation DefaultControllerSetup => _defaultControllerSetup;
    }
}
