using System;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.DataModels;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.BatteryStatus;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.CameraInformation;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.DamageState;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.ForceIdentifier;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.HomePin;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Notification;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Position;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Rotation;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Rotor;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SafteyState;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SensorState;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SidcMessage;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Weapon;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable.Properties;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.MRTK2App.Drones;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Absorber.Protocol;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Absorber.Player
{
    /// <summary>
    /// Device telemetry's part of the app (its prefabs and assets are not in the repo): AbsorberMain's position sync of the
    /// networked locatables, and the "DeviceSensorIdPrefabData" resource whose one device blueprint builds every device the
    /// telemetry identifies: a networked skeleton (a UniversalDevice with its network bridge, position sync and ownership, and
    /// the drone's command menu)
    /// and one telemetry prefab holding a receiver for each networked state (with the home pin's blueprint). The device manager sits on the locatables'
    /// factory object (AbsorberLocatables).
    /// </summary>
    public static class AbsorberDevices
    {
        public static readonly Guid DeviceBlueprint = new("0c6d3f58-2a71-4e9b-8d45-3b7e1f9a2c60");
        public static readonly Guid HomePinBlueprint = new("7a2e4c91-5b3d-4f08-9e61-2d8c0b4a6f17");

        public static void Populate() =>
            AbsorberScenes.SceneObject("LocationMapServiceSyncManager", typeof(NetworkObject), typeof(LocationMapServiceSyncManager));

        public static void Register()
        {
            var skeleton = CreateNetworkedSkeleton<UniversalDevice>("DeviceSkeleton");
            AddCommandMenu(skeleton.transform.Find("ChaserContainer/UIContainer").gameObject);
            var blueprint = Blueprint<DeviceFactoryBlueprint>("Device", DeviceBlueprint, skeleton);
            blueprint.messageHandlerPrefabs.Add(CreateTelemetryPrefab());

            var devices = ScriptableObject.CreateInstance<DeviceDataModel>();
            devices.name = "DeviceSensorIdPrefabData";
            foreach (SensorType sensor in Enum.GetValues(typeof(SensorType))) devices.DefaultBlueprints[sensor] = blueprint;
            Resources.Register(devices.name, devices);
        }

        /// <summary>A locatable's blueprint placed where its data (telemetry, a live feed) says, with the toolbox marker's visual standing in for
        /// its model's art.</summary>
        internal static T Blueprint<T>(string name, Guid address, GameObject skeleton) where T : MapLocatableFactoryBlueprint
        {
            var blueprint = ScriptableObject.CreateInstance<T>();
            blueprint.name = name;
            AbsorberScenes.Set(blueprint, "_blueprintAddress", address);
            AbsorberScenes.Set(blueprint, "blueprintEnglishName", name);
            blueprint.skeletonPrefab = skeleton;
            blueprint.components = new();
            var model = ScriptableObject.CreateInstance<AbsorberModelDataSO>();
            AbsorberScenes.Set(model, "visualReference", new AssetReference(AbsorberContent.MarkerVisual.ToString("N")));
            AbsorberScenes.Set(model, "Size", Vector3.one);
            blueprint.SetModelData(model);
            blueprint.positionsStrategy = PositioningStrategies.Static;
            blueprint.defaultLocationAuthority = LocationAuthority.Self;
            // A client builds the host's locatable from the blueprint its id names (BlueprintsProvider, by address).
            Addressables.RegisterAsset("Devices/" + name, blueprint, address.ToString("N"), "Blueprint");
            return blueprint;
        }

        /// <summary>A networked locatable's skeleton: the locatable of type T with its network bridge, position sync, ownership and properties.</summary>
        internal static GameObject CreateNetworkedSkeleton<T>(string name) where T : UniversalMapLocatable
        {
            var root = AbsorberLocatables.CreateSkeleton<T>(name);
            root.AddComponent<NetworkObject>();
            root.AddComponent<NetworkObjectOwnershipManager>();
            var sync = root.AddComponent<LocationMapServiceSync>();
            var bridge = root.AddComponent<UniversalNetworkedMapLocatableBridge>();
            AbsorberScenes.Set(bridge, "owner", root.GetComponent<T>());
            AbsorberScenes.Set(bridge, "mapSync", sync);
            AbsorberScenes.Set(root.GetComponent<T>(), "networkBridge", bridge);
            // The locatable's properties, which a client waits for before it builds the locatable.
            root.AddComponent<MapLocatablePropertiesNetworkBridge>();
            return root;
        }

        /// <summary>The drone's command menu in the device's UI (015's hold, RTL, land and take-off buttons, each confirmed in
        /// a popup before the command goes out to the drone).</summary>
        static void AddCommandMenu(GameObject ui)
        {
            var button = Engine.CreatePrefab("GenericButton");
            var link = button.AddComponent<MrtkCheckboxButtonLink>();
            AbsorberScenes.Set(link, "button", button.AddComponent<PressableButton>());
            AbsorberScenes.Set(link, "interactable", button.AddComponent<Interactable>());
            AbsorberScenes.Set(link, "buttonText", button.AddComponent<TextMeshPro>());
            var menu = AbsorberScenes.Child(ui, "DroneOptions");
            menu.AddComponent<GridObjectCollection>();
            AbsorberScenes.Set(menu.AddComponent<DroneOptionsMenu>(), "_genericButtonPrefab", button);
        }

        /// <summary>The device's networked state: one network object with a receiver per telemetry message (each adds its
        /// handler on the server).</summary>
        static GameObject CreateTelemetryPrefab()
        {
            var telemetry = Engine.CreatePrefab("DeviceTelemetry");
            telemetry.AddComponent<NetworkObject>();
            foreach (var receiver in new[]
                     {
                         typeof(DevicePositionMessageReceiver), typeof(DeviceRotationMessageReceiver), typeof(DeviceBatteryStatusMessageReceiver),
                         typeof(DeviceCameraInformationMessageReciever), typeof(DamageStateMessageReceiver), typeof(ForceIdentifierMessageReceiver),
                         typeof(SidcMessageReceiver), typeof(DeviceRotorMessageReceiver), typeof(DeviceSafteyStateMessageReceiver),
                         typeof(DeviceSensorStateMessageReceiver), typeof(WeaponFiredMessageReceiver),
                         typeof(DeviceVideoStreamInformationMessageReceiver), typeof(DeviceHomePositionMessageReceiver),
                         typeof(DeviceNotificationMessageReceiver)
                     })
                telemetry.AddComponent(receiver);
            // The pin the device's home position puts on the map.
            AbsorberScenes.Set(telemetry.GetComponent<DeviceHomePositionMessageReceiver>(), "deviceHomePinPrefab",
                Blueprint<MapLocatableFactoryBlueprint>("HomePin", HomePinBlueprint, CreateNetworkedSkeleton<UniversalMapLocatable>("HomePinSkeleton")));
            return telemetry;
        }
    }
}
