/*
 * Builds map locatables from blueprints and configures them for the scene and the network.
 * BuildLocatable validates the blueprint, takes the skeleton from the network object pool or
 * instantiates the prefab, and writes blueprint and instance ids onto a networked bridge.
 * BuildFromNetwork then does the shared setup: device data or metadata, location registration, the
 * pooled model, manipulation and bounding box, render layer, blueprint components, the server-side
 * spawn, device message handlers, and pointer and selection hooks. Several handlers are added to
 * OnFullyBuilt before WaitForModel runs, so they fire when that final step calls SetFullyBuilt.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Selection;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Abstract;
using _Absorber.Infrastructure.Pools;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using _Absorber.Infrastructure.Maps.Region;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using ZLinq;
using Random = UnityEngine.Random;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    [AbsLog]
    public class MapLocatableFactory : AbsorberManager<MapLocatableFactory>
    {
        /// <summary>
        /// World position used to park objects whose spawn location is default, placing them at
        /// (1000, 1000, 1000).
        /// </summary>
        private static readonly Vector3 DefaultOffset = Vector3.one * 1000;

        /// <summary>
        /// Loaded from Resources on first use and then reused for every build by this factory.
        /// </summary>
        private BoundingBoxComponent _boundingComponent;

        /// <summary>
        /// Set through Odin serialization; when it is null, SetupObjectManipulator skips
        /// manipulator setup through the null-conditional call.
        /// </summary>
        [OdinSerialize] private IObjectManipulatorComponent _objectManipulatorInjection;

        public UniversalMapLocatable BuildLocatable(MapLocatableFactoryBlueprint blueprint, string name,
            long guid = default)
        {
            // Passes a freshly constructed Location, so WaitForModel's IsDefault check decides
            // whether the object is parked at DefaultOffset.
            return BuildLocatable(blueprint, new Location(), name, guid);
        }

        public UniversalMapLocatable BuildLocatable(MapLocatableFactoryBlueprint blueprint, Location spawnLoc,
            string deviceName, long instanceGuid = default)
        {
            // Returns null when the skeleton is networked and this process has no
            // AbsorberNetworkManager or is running as a client.
            if (!ValidateBlueprintBuild(blueprint)) return null;

            GameObject prefab = blueprint.skeletonPrefab;

            UniversalMapLocatable mapLocatable = null;
            if (NetworkObjectPool.Singleton &&
                NetworkObjectPool.Singleton.IsPrefabPooled(prefab))
            {
                NetworkObject netObject = NetworkObjectPool.Singleton.GetNetworkObject(prefab);

                // If the pool yields no object, a plain instance is made instead, and the warning
                // below is logged.
                mapLocatable = netObject != null
                    ? netObject.GetComponent<UniversalMapLocatable>()
                    : Instantiate(prefab).GetComponent<UniversalMapLocatable>();
                    
                if (netObject == null || mapLocatable == null) Logger.Warning(this, "Null mapLocatable in pool for key " + prefab);
            }
            else
            {
                mapLocatable = Instantiate(prefab).GetComponent<UniversalMapLocatable>();
            }

            if (mapLocatable.gameObject.TryGetComponent(out NetworkObject networkObject))
            {
                if (networkObject.TryGetComponent<UniversalNetworkedMapLocatableBridge>(out var bridge))
                {
                    // Blueprint address, dynamic flag and instance guid are written onto the
                    // bridge before BuildFromNetwork runs; instanceGuid is 0 when the caller omits
                    // it.
                    bridge.SetBlueprintGuid(blueprint.BlueprintAddress);
                    bridge.SetBlueprintDynamic(blueprint.IsDynamicBlueprint);
                    bridge.SetInstanceGuid(instanceGuid);

                    // Only device blueprints give the bridge a device id, taken from deviceName.
                    if (blueprint is DeviceFactoryBlueprint)
                        bridge.SetDeviceId(deviceName);
                }
            }
            else
            {
                // Non-networked objects get their parent cleared and their pose reset to the
                // origin here; networked ones get the same reset later, on the server only, just
                // before Spawn.
                var container = AbsorberSceneManager.Instance.DeviceContainer.transform;
                mapLocatable.transform.parent = container.transform;
                mapLocatable.transform.parent = null;

                // Position
                mapLocatable.transform.localPosition = Vector3.zero;
                mapLocatable.transform.localRotation = Quaternion.identity;
            }

            return BuildFromNetwork(mapLocatable, blueprint, spawnLoc, deviceName);
        }

        public async UniTask<UniversalMapLocatable> BuildFromNetwork(UniversalMapLocatable mapLocatable,
            BlueprintIdentifier blueprintId, Location spawnLoc, string deviceName)
        {
            // Resolves the blueprint asynchronously, then continues through the synchronous
            // overload with the same arguments.
            var blueprint = await BlueprintsProvider.Instance.GetBlueprint(blueprintId);
            return BuildFromNetwork(mapLocatable, blueprint, spawnLoc, deviceName);
        }

        public UniversalMapLocatable BuildFromNetwork(UniversalMapLocatable mapLocatable,
            MapLocatableFactoryBlueprint blueprint, Location spawnLoc, string deviceName)
        {
            // A null deviceName becomes an empty object name.
            mapLocatable.gameObject.name = deviceName ?? "";
            mapLocatable.SetConstructionBlueprint(blueprint);

            // Handle specific system data
            if (blueprint is DeviceFactoryBlueprint)
            {
                // A direct cast: a device blueprint whose skeleton is not a UniversalDevice throws
                // InvalidCastException here.
                var device = (UniversalDevice)mapLocatable;
                device.DeviceId = deviceName;
                device.DeviceName = deviceName;

                // Reuses the DeviceManager record stored under this id, or creates one with an
                // empty second argument.
                device.DeviceData = DeviceManager.Instance.GetDeviceDataById(deviceName) ??
                                    DeviceManager.Instance.CreateNewDeviceData(deviceName, "");
            }
            else
            {
                // TryAdd keeps keys the locatable already holds, so blueprint metadata never
                // overwrites them; devices skip this and MapLocatableManager registration.
                foreach (var m in blueprint.metadata) mapLocatable.metadata.TryAdd(m.Key, m.Value);

                MapLocatableManager.Instance.AddMapLocatable(mapLocatable);
            }

            LocationMapService.Instance.RegisterLocatable(mapLocatable, spawnLoc, blueprint.defaultLocationAuthority,
                mapLocatable.ChaserTarget.transform, blueprint.positionsStrategy);

            // Physics-authority objects are registered but not moved to spawnLoc here.
            if (blueprint.defaultLocationAuthority != LocationAuthority.Physics)
                LocationMapService.Instance.UpdateLocation(mapLocatable, spawnLoc);
            mapLocatable.ChaserContainer.GetComponent<ChaserController>().SetChasing(!blueprint.disableChasing);

            GameObject modelObject = null;
            // The model is reparented with worldPositionStays false, so its local pose is kept
            // relative to the render container.
            if (AbsorberModelPool.Instance.TryGetAbsorberModel(blueprint.ModelData, mapLocatable, out var absModel))
            {
                var modelTransform = absModel.transform;
                
                modelTransform.SetParent(mapLocatable.RenderContainer.transform, false);
                mapLocatable.RenderModel = absModel;
                modelObject = absModel.gameObject;
            }

            if (modelObject == null)
            {
                // Returns null, and nothing below runs; the location registration and chaser setup
                // above have already happened.
                Logger.Error(this, "Failed to create MapLocatable: " + blueprint.BlueprintName);
                return null;
            }

            // Setup interactivity
            if (!modelObject.TryGetComponent(out Collider bCollider)) // use model instead
            {
                // Without a collider, the model's local scale serves as the manipulator size, and
                // center keeps its default of zero.
                var modelBounds = new Vector3(modelObject.transform.localScale.x, modelObject.transform.localScale.y,
                    modelObject.transform.localScale.z);

                SetupObjectManipulator(mapLocatable.RenderContainer, blueprint, mapLocatable, modelBounds);
            }
            else
            {
                if (bCollider is BoxCollider boxCollider)
                {
                    // A BoxCollider's own size and center define the manipulation bounds.
                    SetupObjectManipulator(mapLocatable.RenderContainer, blueprint, mapLocatable,
                        boxCollider.size, boxCollider.center);
                }
                else
                {
                    Logger.Warning(this, "Old model format on blueprint " + blueprint.name + " with model " +
                                 modelObject.gameObject.name +
                                 "! You really should update it to use the new AbsorberModel");

                    // Any other collider type gives zero size and zero center.
                    SetupObjectManipulator(mapLocatable.RenderContainer, blueprint, mapLocatable, Vector3.zero,
                        Vector3.zero);
                }
            }

            // Render layer setup must come before WaitForModel, because its OnFullyBuilt handler
            // has to be attached before SetFullyBuilt fires.
            SetupRenderLayer(blueprint, mapLocatable);
            SetupComponents(blueprint, mapLocatable);

            // Setup network assets
            if (mapLocatable.gameObject.TryGetComponent(out NetworkObject networkObject) &&
                NetworkManager.Singleton.IsServer)
            {
                var container = AbsorberSceneManager.Instance.DeviceContainer.transform;
                mapLocatable.transform.parent = container.transform;
                mapLocatable.transform.parent = null;

                // Position
                mapLocatable.transform.localPosition = Vector3.zero;
                mapLocatable.transform.localRotation = Quaternion.identity;


                // Only the server resets the pose and spawns; Spawn(true) marks the object to be
                // destroyed with its scene.
                networkObject.Spawn(true);
            }

            if (blueprint is DeviceFactoryBlueprint deviceBlueprint)
            {
                if (mapLocatable is UniversalDevice newDevice)
                {
                    SetupMessageHandlers(deviceBlueprint, newDevice);

                    // Receivers already inside the device hierarchy get the device as owner, just
                    // like the separately spawned handler prefabs.
                    var receivers = newDevice.GetComponentsInChildren<DeviceMessageReceiver>();
                    receivers.ForEach(receiver =>
                    {
                        receiver.SetReceiverOwner(newDevice);
                    });

                    // Register this device on the client side if we're not the host
                    if (!NetworkManager.Singleton.IsServer)
                    {
                        // Clients track the device locally and withdraw it when OnKill fires,
                        // because the branch above is taken only when this process is not the
                        // server.
                        DeviceManager.Instance.ClientRegisterDevice(newDevice);
                        newDevice.OnKill += _ =>
                        {
                            DeviceManager.Instance.ClientWithdrawDevice(newDevice);
                        }; 
                    }
                }
            }

            SetupContextMenuEvents(mapLocatable);
            SetupAbsorberModelOutlineEvents(mapLocatable, absModel);
            
            // Fire-and-forget; the method returns before completion whenever WaitForModel awaits
            // the model load.
            WaitForModel(mapLocatable, spawnLoc, absModel).Forget();

            return mapLocatable;
        }

        private static async UniTask WaitForModel(UniversalMapLocatable mapLocatable, Location spawnLoc, AbsorberModel absModel)
        {
            // Clients wait until the model reports it is loaded; otherwise execution continues
            // straight on to SetFullyBuilt.
            if (AbsorberNetworkManager.Instance.IsClient) await UniTask.WaitUntil(() => absModel.IsLoaded);

            // Raises OnFullyBuilt, which runs the renderer population and selection registration
            // handlers added earlier.
            mapLocatable.SetFullyBuilt();
            
            // On the process whose local client id is 0, the assets layer is turned back on if
            // either the "maplocatable" or the "device" layer is off.
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.LocalClientId == 0 && (!RenderLayerManager.Instance.GetLayerStatus("maplocatable") || !RenderLayerManager.Instance.GetLayerStatus("device")))
            {
                RenderLayerManager.Instance.SetAssetsLayer(true);
            }
            
            if (spawnLoc.IsDefault())
            {
                // All three transforms are moved together so that chaser, target and render start
                // at the same parked point.
                mapLocatable.ChaserTarget.transform.position = DefaultOffset;
                mapLocatable.ChaserContainer.transform.position = DefaultOffset;
                mapLocatable.RenderContainer.transform.position = DefaultOffset;
            }
            
        }

        private void SetupMessageHandlers(DeviceFactoryBlueprint blueprint, UniversalDevice device)
        {
            // Only the server host creates handlers; elsewhere, and when no network manager
            // exists, nothing happens.
            if (!(AbsorberNetworkManager.Instance?.IsServerHost ?? false)) return;
            
            blueprint.messageHandlerPrefabs.ForEach(x =>
            {
                GameObject newReceiver;
                if (NetworkObjectPool.Singleton &&
                    NetworkObjectPool.Singleton.IsPrefabPooled(x))
                {
                    var netObject = NetworkObjectPool.Singleton.GetNetworkObject(x);
                    // Pooled prefabs are taken from the pool and fall back to Instantiate when the
                    // pool returns null, the same way as the skeleton.
                    newReceiver = netObject != null ? netObject.gameObject : Instantiate(x);
                }
                else
                {
                    newReceiver = Instantiate(x);
                }
                
                // For example, a device "Pump1" with handler prefab "Relay" produces "Pump1's
                // Relay".
                newReceiver.name = device.name + "'s " + x.name;
                var receivers = newReceiver.GetComponentsInChildren<DeviceMessageReceiver>();
                receivers.ForEach(r =>
                {
                    r.SetReceiverOwner(device);
                });
                
                var networkObject = newReceiver.GetComponent<NetworkObject>();
                // Each handler is spawned as its own network object and stored in the device's
                // MessageContainers.
                networkObject.Spawn(true);
                
                device.MessageContainers.Add(newReceiver);
                device.OnKill += _ =>
                {
                    // Despawns on kill only while the network manager still exists and the object
                    // is still spawned.
                    if (networkObject == null || NetworkManager.Singleton == null || !networkObject.IsSpawned) return;
                    
                    networkObject.Despawn(true);
                };
            });
        }

        private void
            SetupComponents(MapLocatableFactoryBlueprint blueprint,
                UniversalMapLocatable mapLocatable)
        {
            // Each component is wrapped in its own try, so a null entry or an exception is logged
            // and the remaining components still initialise.
            foreach (var component in blueprint.components)
                try
                {
                    if (component == null)
                    {
                        Logger.Warning(this, "A component on blueprint " + blueprint.name + " is null!");
                        continue;
                    }

                    component.InitComponent(blueprint, mapLocatable);
                }
                catch (Exception e)
                {
                    Logger.Warning(this,
                        $"Error setting up component {(component != null ? component.name : "null")} in on blueprint {blueprint.name}: {e}");
                }
        }

        private void SetupObjectManipulator(GameObject target, MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable, Vector3 size = default, Vector3 center = default)
        {
            var device = blueprint is DeviceFactoryBlueprint;
            // Object manipulation + bounding box
            if (blueprint != null && (!blueprint.forceBoundingBox && !blueprint.canBeManipulated)) return;

            if (_boundingComponent == null)
                _boundingComponent = Resources.Load<BoundingBoxComponent>("BoundingBoxComponent");

            // The shared resource component attaches a LocatableBoundingBox to this locatable,
            // which is looked up next; if it is missing, setup stops.
            _boundingComponent.InitComponent(blueprint, mapLocatable);
            if (!mapLocatable.TryGetMapLocatableComponent(out LocatableBoundingBox locatableBoundingBoxInstance) ||
                locatableBoundingBoxInstance == null)
                return;


            // The box stays in place but is hidden for devices, for noObjectManip, and for
            // force-only blueprints; for example, a manipulable device hides its box yet still
            // gets a manipulator below.
            if (device || blueprint.noObjectManip || !blueprint.canBeManipulated)
                locatableBoundingBoxInstance.gameObject.SetActive(false);

            // noObjectManip blocks the manipulator even when canBeManipulated is true.
            if (blueprint.noObjectManip) return;

            _objectManipulatorInjection?.InitComponent(blueprint, mapLocatable, target, size, center);
        }

        private static void SetupContextMenuEvents(UniversalMapLocatable locatable)
        {
            // The lambda captures the locatable, so each click opens options for this specific
            // instance.
            locatable.PointerHandler.PointerClickAction += data => { SetupContextMenuLambda(locatable, data); };
        }

        private static void SetupContextMenuLambda(UniversalMapLocatable locatable, PointerEventData data)
        {
            // Only a right-click that is not part of a drag opens the context options, together
            // with the blueprint's additional options.
            if (data.dragging) return;
            if (data.button != PointerEventData.InputButton.Right) return;

            locatable.MapLocatableContextOptions.ActivateContextOptionsGroup(locatable,
                additionalOptions: locatable.baseBlueprint.AdditionalContextOptions);
        }

        private static void SetupRenderLayer(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable)
        {
            // Renderers are collected on OnFullyBuilt, after the model has loaded, so that
            // late-loaded child renderers are included.
            var renderElement = mapLocatable.RenderContainer.GetComponent<RenderLayerElement>();

            mapLocatable.OnFullyBuilt += () =>
            {
                if (renderElement != null)
                    renderElement.AutoPopulateChildRenderers();
            };
            
            // A string "layer" entry in blueprint metadata takes precedence, then "device" for
            // device blueprints, and otherwise "maplocatable".
            if (blueprint.metadata.TryGetValue("layer", out var overrideLayer) && overrideLayer is string overrideLayerString)
            {
                renderElement.ChangeLayer(overrideLayerString);
                return;
            }

            if (blueprint is DeviceFactoryBlueprint)
            {
                renderElement.ChangeLayer("device");
                return;
            }

            renderElement.ChangeLayer("maplocatable");
        }

        private static bool ValidateBlueprintBuild(MapLocatableFactoryBlueprint blueprint)
        {
            // Prefabs without a NetworkObject can be built anywhere; networked ones require a
            // network manager that is not running as a client.
            if (!blueprint.skeletonPrefab.TryGetComponent<NetworkObject>(out var networkObject)) return true;

            return AbsorberNetworkManager.Instance != null && !AbsorberNetworkManager.Instance.IsRunningClient;
        }

        private static void SetupAbsorberModelOutlineEvents(UniversalMapLocatable owner, AbsorberModel model)
        {
            // The same delegate instance is used both to register and to withdraw, so the
            // withdrawal matches the registration.
            var selectionEvt = new ISelectionManager.SelectionEvent(x => model.SetModelOutline(x));
            
            // Registration waits until the object is fully built, so selection outlines apply only
            // to a loaded model.
            owner.OnFullyBuilt += () =>
            {
                SelectionManager.Instance.RegisterToSelectableUpdates(owner, selectionEvt);
            };

            owner.OnKill += _ =>
            {
                SelectionManager.Instance.WithdrawFromSelectableUpdates(owner, selectionEvt);
            };
        }

        #region Logger

        /// <summary>
        /// The logger is created lazily on first access.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        #region Component Lifecycle

        /// <summary>
        /// Runs at subsystem registration on each play-mode start, replacing an already created
        /// logger so that static state from an earlier session is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MapLocatableFactory>);
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MapLocatableFactory>);

        #endregion

        #endregion
    }
}
