/*
 * Abstract map-locatable device carrying its identity, name, rotation and per-device message data;
 * the mount container is assigned in the inspector and exposed read-only.
 */
using _Absorber.Core.Devices.Unity;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity
{
    public abstract class UnityDevice: UniversalMapLocatable, IUnityDevice
    {
        [SerializeField]
        private GameObject mountContainer;
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public Quaternion DeviceRotation { get; set; }
        public UnityDeviceData DeviceData { get; set; }
        public GameObject MountContainer => mountContainer;
    }
}
