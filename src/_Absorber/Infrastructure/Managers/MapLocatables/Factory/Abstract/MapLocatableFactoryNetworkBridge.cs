/*
 * Routes requests to build, move and destroy map locatables, and to spawn a measuring tool, from
 * any peer to the server through Netcode RPCs. A build turns its inputs into a
 * MapLocatableSaveState and registers an optional callback under the instance guid on the calling
 * peer. It then sends the state to the server, which resolves the blueprint, builds the locatable
 * through the save/load manager, and replies only to the sender with the guid and a network object
 * reference. That reply looks up the stored callback by guid, runs it and removes it. Move and
 * destroy requests resolve a behaviour reference to a UniversalMapLocatable on the server and hand
 * it to the location service or the locatable manager.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Tools;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    [AbsLog("")]
    public class MapLocatableFactoryNetworkBridge : AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>
    {
        /// <summary>
        /// Pending build callbacks on the requesting peer, keyed by instance guid; an entry lives
        /// from the request until the matching completion reply arrives, and Dictionary.Add throws
        /// if that guid already has a pending callback.
        /// </summary>
        private readonly Dictionary<long, Action<long, NetworkObjectReference>> _buildCallbacks = new();

        /// <summary>
        /// Shortest form: default NetworkLocation, the blueprint's own name as the locatable name,
        /// and empty serialized properties.
        /// </summary>
        public void BuildLocatable(
            MapLocatableFactoryBlueprint blueprint,
            long guid = 0,
            Action<long, NetworkObjectReference> callback = null)
        {
            BuildLocatable(
                blueprint,
                new NetworkLocation(),
                blueprint.BlueprintName,
                new MapLocatablePropertiesSerialized(),
                guid,
                callback);
        }

        public void BuildLocatable(
            MapLocatableFactoryBlueprint blueprint,
            NetworkLocation spawnLoc,
            string locatableName,
            MapLocatablePropertiesSerialized properties,
            long guid = 0,
            Action<long, NetworkObjectReference> callback = null)
        {
            // A guid of 0 means none was chosen, so a random long is drawn here and used as the
            // instance guid.
            if (guid == 0)
            {
                guid = ConversionHelper.GetRandomLongGuid();
            }

            // Every field the server needs to rebuild the locatable is packed into one save state,
            // with render rotation starting at identity.
            var saveState = new MapLocatableSaveState
            {
                blueprintName = blueprint.BlueprintName,
                blueprintGuid = blueprint.BlueprintAddress,
                instanceGuid = guid,
                locatableInfo = spawnLoc,
                localRenderRot = Quaternion.identity,
                locatableName = locatableName,
                properties = (MapPropertiesNetworkSerialized)properties
            };

            //  Hand off to primary coroutine 
            BuildLocatable(saveState, callback).Forget();
        }

        public async UniTaskVoid BuildLocatable(MapLocatableSaveState state,
            Action<long, NetworkObjectReference> callback = null)
        {
            // Repeated here because callers may pass a save state directly, and the callback key
            // must match the guid the server will echo back.
            if (state.instanceGuid == 0)
            {
                state.instanceGuid = ConversionHelper.GetRandomLongGuid();
            }

            // The callback is stored before the RPC is sent, so the completion reply can always
            // find it.
            if (callback != null)
            {
                _buildCallbacks.Add(state.instanceGuid, callback);
            }

            BuildLocatable_ServerRPC(state);
        }

        [Rpc(SendTo.Server)]
        public void BuildLocatable_ServerRPC(MapLocatableSaveState state, RpcParams serverParams = default)
        {
            // The RPC returns at once; the build runs asynchronously, and its result arrives later
            // through OnBuildComplete_ClientRPC.
            BuildLocatable_ServerLogic(state, serverParams).Forget();
        }

        [Rpc(SendTo.Server)]
        public void BuildTool_ServerRpc(NetworkLocation location)
        {
            // Spawns the measuring tape on the server, parents it under the UI container, and then
            // relocates it; a prefab without an AbsorberTool component is destroyed instead.
            var toolInstance = Instantiate(BlueprintsProvider.Instance.MeasuringTape);
            if (toolInstance == null)
            {
                ZLogExtensions.Warning(Logger, this, "Failed to create tool cause prefab was null");
                return;
            }

            toolInstance.TryGetComponent<NetworkObject>(out var networkObject);
            networkObject.Spawn();

            //  Set the parent of the tool to the UI 
            var parent = AbsorberSceneManager.Instance.UIContainer;
            toolInstance.transform.SetParent(parent.transform);

            if (!toolInstance.TryGetComponent<AbsorberTool>(out var tool))
            {
                ZLogExtensions.Warning(Logger, this, "Failed to create tool cause it did not have a AbsorberTool component");
                Destroy(toolInstance);
                return;
            }

            tool.Relocate(location.ToLocation());
        }

        private async UniTask BuildLocatable_ServerLogic(MapLocatableSaveState state, RpcParams param)
        {
            // If the blueprint guid does not resolve, only a warning is logged and no reply is
            // sent, so a callback registered for this guid is not run.
            var blueprint = await BlueprintsProvider.Instance.GetBlueprint(
                new BlueprintIdentifier(state.blueprintGuid));

            if (blueprint == null)
            {
                ZLogExtensions.Warning(Logger, this, $"Save has invalid unit named {state.blueprintGuid}, {state.blueprintName}");
                return;
            }

            // The sender id is read before the awaited build so that the reply can target just the
            // requesting client.
            var client = param.Receive.SenderClientId;
            var built = await SceneSaveAndLoadManager.Instance.BuildMapLocatableFromSaveState_ServerOnly(state);

            if (built == null)
            {
                ZLogExtensions.Error(Logger, this, "Failed to build map locatable from network command!");
                // On a failed build the default reference is still sent, so the caller's callback
                // runs and its entry is cleared.
                OnBuildComplete_ClientRPC(state.instanceGuid, default,
                    RpcTarget.Single(client, RpcTargetUse.Temp));
                return;
            }

            // Stays a default reference when the built locatable has no
            // UniversalNetworkedMapLocatableBridge component.
            var reference = new NetworkObjectReference();
            if (built.TryGetMapLocatableComponent<UniversalNetworkedMapLocatableBridge>(out var bridge))
            {
                reference = bridge.NetworkObject;
            }

            OnBuildComplete_ClientRPC(state.instanceGuid, reference, RpcTarget.Single(client, RpcTargetUse.Temp));
        }

        [Rpc(SendTo.SpecifiedInParams)]
        private void OnBuildComplete_ClientRPC(long guid, NetworkObjectReference obj, RpcParams param)
        {
            // Runs on the requesting peer only; a guid with no stored callback is ignored, and a
            // found callback is invoked once and then removed.
            if (_buildCallbacks.TryGetValue(guid, out var callback))
            {
                callback(guid, obj);
                _buildCallbacks.Remove(guid);
            }
        }


        /// <summary>
        /// DeferLocal delays execution to the next frame when the caller is itself the server. A
        /// reference that no longer resolves, or that lacks a UniversalMapLocatable, ends the
        /// request silently.
        /// </summary>
        [Rpc(SendTo.Server, DeferLocal = true)]
        public void MoveGeneratedLocatable_ServerRpc(NetworkBehaviourReference mapLocatable,
            LocationAuthority authority, NetworkLocation networkLocation, Quaternion rotation)
        {
            if (!mapLocatable.TryGet(out var networkComponent))
            {
                return;
            }

            if (!networkComponent.TryGetComponent<UniversalMapLocatable>(out var universalMapLocatable))
            {
                return;
            }

            MoveGeneratedLocatable_ServerLogic(universalMapLocatable, authority, networkLocation, rotation);
        }

        [Rpc(SendTo.Server)]
        public void DestroyGenerated_ServerRpc(NetworkBehaviourReference mapLocatableRef)
        {
            // Same silent early exits as the move request when the reference is stale or has no
            // UniversalMapLocatable.
            if (!mapLocatableRef.TryGet(out var networkComponent))
            {
                return;
            }

            if (!networkComponent.TryGetComponent<UniversalMapLocatable>(out var universalMapLocatable))
            {
                return;
            }

            DestroyGenerated_ServerLogic(universalMapLocatable).Forget();
        }

        private void MoveGeneratedLocatable_ServerLogic(UniversalMapLocatable mapLocatable, LocationAuthority authority,
            NetworkLocation networkLocation, Quaternion rotation)
        {
            
            if (mapLocatable == null)
            {
                return;
            }
            
            // Authority is set before the location update, so the update is applied under the new
            // authority.
            MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(mapLocatable, authority);

            var location = networkLocation.ToLocation();
            MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(
                mapLocatable,
                location);

            // Only yaw is kept; for example, a rotation with Euler angles (30, 90, 10) becomes (0,
            // 90, 0), so the rendered model stays upright.
            var renderRot = Quaternion.Euler(
                0,
                rotation.eulerAngles.y,
                0);

            mapLocatable.RenderContainer.transform.localRotation = renderRot;

            // ForceSync pushes the new rotation to clients when the render container has a
            // NetworkRotationSync.
            if (mapLocatable.RenderContainer.TryGetComponent<NetworkRotationSync>(out var rotationSync))
            {
                rotationSync.ForceSync(renderRot);
            }

            // The update event is flagged as a network event so listeners can tell it came from
            // this server-side move.
            mapLocatable.EventHandler.InvokeEvent(EventType.MapLocatableUpdated,
                new AbsorberEventData
                {
                    Type = EventType.MapLocatableUpdated,
                    IsNetworkEvent = true
                });
        }

        private async UniTaskVoid DestroyGenerated_ServerLogic(UniversalMapLocatable mapLocatable)
        {
            // The Unity null check also skips a locatable that was destroyed before this method
            // ran.
            if (mapLocatable != null)
            {
                MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(mapLocatable);
            }
        }

        #region Properties
        #region Logging

        /// <summary>
        /// Created on first use; the RuntimeInitializeOnLoadMethod hook below replaces an already
        /// created logger at subsystem registration, so a new play session without a domain reload
        /// does not reuse the old one.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<MapLocatableFactoryNetworkBridge>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapLocatableFactoryNetworkBridge>());
            }
        }

        #endregion
        #endregion
    }
}
