/*
 * Builds a gimbaled camera for a device. It instantiates the prefab under the device's mount
 * container and names it after the device. Position follow is aimed at the chaser target with zero
 * offset, and rotation follow at the mount container with no axis zeroed. Each follower is enabled
 * only by its serialized flag. The gimbal settings are applied last, and the camera is registered
 * as a component of the device.
 */
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Core.Jobs.Utility;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Devices.Gimbal
{
    [CreateAssetMenu( fileName = "GimbalDevice", menuName = "ScriptableObjects/Factory/DeviceComponents/GimbalDevice", order = 1 )]
    public class GimbalDeviceComponent : DeviceComponent
    {
        [SerializeField] private GimbalSettingsObject gimbalSettings;
        [SerializeField] private GimbaledCamera gimbalPrefab;


        /// <summary>
        /// These flags only enable or disable the followers; their targets are set either way.
        /// </summary>
        [SerializeField] private bool matchRotation;
        [SerializeField] private bool matchPosition;


        public override void InitComponent( DeviceFactoryBlueprint deviceBlueprint, UniversalDevice device )
        {
            var instance = Instantiate( gimbalPrefab, device.MountContainer.transform );
            instance.gameObject.name = $"{device.name}'s GimbalDevice";
            
            var matchPos = instance.MatchPosition;
            matchPos.SetTarget( device.ChaserTarget.transform, Vector3.zero );
            matchPos.enabled = matchPosition;

            var matchRot = instance.MatchRotation;
            // ZeroedAxis.None lets the camera copy the mount's full rotation.
            matchRot.SetTarget( device.MountContainer.transform, ZeroedAxis.None );
            matchRot.enabled = matchRotation;
            
            instance.SetGimbalCameraSettings( gimbalSettings );
            // Registering the camera lets other code find it through the device's component
            // lookup, such as TryGetMapLocatableComponent.
            device.RegisterMapLocatableComponent( instance );
        }
    }
}
