/*
 * Mirrors map locatables into an external simulation through the spawn, move and despawn requests
 * of ConnectionUnityWrapper, and only the server sends them. On the server, InitComponent spawns
 * the object under a short random id. Once the locatable is fully built, it records that id and
 * the locatable in static lookups keyed by InstanceGuid; a kill sends a despawn and clears both
 * lookups. Clients turn local MoveUpdate events into a named Netcode message carrying the
 * InstanceGuid and event type. The server handler reads that message, looks up both entries and
 * sends a move request with the current map coordinates and heading.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Extensions.BindableDestroy;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components {
    [CreateAssetMenu(fileName = "SimulationComponent", menuName = "ScriptableObjects/Factory/Components/SimulationComponent", order = 5)]
    public class SimulationComponent : MapLocatableComponent {
        /// <summary>
        /// Static, so shared by every SimulationComponent asset and every locatable. Entries are
        /// filled only at OnFullyBuilt, so a message that arrives earlier finds nothing.
        /// </summary>
        private static readonly Dictionary<long, string> GuidLookup = new();
        private static readonly Dictionary<long, UniversalMapLocatable> MapLocatableLookup = new();
        private const string ScenarioId = "0";
        private const string MessageName = "SimulationAction";
        /// <summary>
        /// The payload is a long instance id plus an 8-byte EventType (the enum is long-sized).
        /// </summary>
        private const int MessageSize = sizeof(long) + sizeof(long);
        /// <summary>
        /// Non-null while the hidden handle object lives. InitComponent starts handler registration
        /// only when it is null, and the destroy binding nulls it again.
        /// </summary>
        private GameObject _aliveHandle;
        
        private async UniTaskVoid InitMessageManager(System.Threading.CancellationToken token) {
            _aliveHandle = new GameObject("Alive Handle") { hideFlags = HideFlags.HideAndDontSave };
            _aliveHandle.BindToSelfDestroy(() => { _aliveHandle = null; });
            // Polls each Update until a NetworkManager exists, and is cancelled by the destroy
            // token of the locatable that triggered the init.
            await UniTask.WaitUntil(() => NetworkManager.Singleton != null, PlayerLoopTiming.Update, token);
            NetworkManager.Singleton.CustomMessagingManager.RegisterNamedMessageHandler(MessageName,
                ServerHandleAction);
        }

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable) {
            // A host is both server and client, so both branches can run for the same locatable.
            if (NetworkManager.Singleton.IsServer) {
                if (_aliveHandle == null) {
                    InitMessageManager(mapLocatable.destroyCancellationToken).Forget();
                }
                // The first five characters of a new GUID string, all hex digits. The id is
                // created before the spawn request and is captured by the kill handler for the
                // despawn.
                var guidId = Guid.NewGuid().ToString().Substring(0, 5);
                CreateObject(mapLocatable, guidId);
                mapLocatable.OnKill += _ => {
                    DestroySimulationObject(guidId);
                };
                mapLocatable.OnKill += CleanupLocatable;
                mapLocatable.OnFullyBuilt += () => {
                    // InstanceGuid is read here, at full build, not during InitComponent.
                    GuidLookup[mapLocatable.InstanceGuid] = guidId;
                    MapLocatableLookup[mapLocatable.InstanceGuid] = mapLocatable;
                };
            }
            if (NetworkManager.Singleton.IsClient) {
                mapLocatable.EventHandler.SubscribeToEvent(EventType.MoveUpdate, d => MoveObject_ClientOnly(mapLocatable, d));
            }
        }

        private static void MoveObject_ServerOnly(UniversalMapLocatable mapLocatable, string guidId) {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendMoveObjectRequest(
                guidId, mapLocatable.MapCoords, GetHeading(mapLocatable), ScenarioId);
        }

        private static void MoveObject_ClientOnly(UniversalMapLocatable mapLocatable, AbsorberEventData data) {
            // Events that came from the network are skipped, so a move applied from a remote
            // update is not sent back to the server.
            if (data.IsNetworkEvent) {
                return;
            }
            if (NetworkManager.Singleton == null) {
                return;
            }
            // Sized to hold exactly the two values written below.
            using var writer = new FastBufferWriter(MessageSize, Allocator.Temp);
            var id = mapLocatable.InstanceGuid;
            writer.WriteValueSafe(id);
            var ev = EventType.MoveUpdate;
            writer.WriteValueSafe(ev);
            // Only the id and event type travel. The server takes position and heading from its
            // own copy of the locatable.
            NetworkManager.Singleton.CustomMessagingManager.SendNamedMessage(MessageName,
                NetworkManager.ServerClientId, writer);
        }

        private static void CreateObject(UniversalMapLocatable mapLocatable, string guidId) {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendSpawnObjectRequest(
                mapLocatable.MapCoords,
                GetHeading(mapLocatable),
                mapLocatable.baseBlueprint.name,
                ScenarioId, guidId) ;
        }

        private static void DestroySimulationObject(string guidId) {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendDespawnObjectRequest(ScenarioId, guidId);
        }

        private static float GetHeading(UniversalMapLocatable mapLocatable) {
            var renderContainerForward = mapLocatable.RenderContainer.transform.forward;
            var activeMapForward = ActiveMap.Current.transform.forward;

            // Signed angle around world up, from the container's forward to the map's forward,
            // folded into [0, 360). For example, -90 becomes 270.
            float headingAngle = Vector3.SignedAngle(renderContainerForward, activeMapForward, Vector3.up);
            if (headingAngle < 0) {
                headingAngle += 360f;
            }
            return headingAngle;
        }

        /// <summary>
        /// Reads the fields in the same order the client wrote them. Any event type other than
        /// MoveUpdate is ignored.
        /// </summary>
        private void ServerHandleAction(ulong senderClientId, FastBufferReader messagePayload) {
            messagePayload.ReadValueSafe(out long id);
            messagePayload.ReadValueSafe(out EventType eventType);
            if (eventType != EventType.MoveUpdate) {
                return;
            }
            // An unknown id, or one not yet built or already cleaned up, raises
            // KeyNotFoundException. The empty catch swallows it, so the message is simply dropped.
            try {
                var guidId = GuidLookup[id];
                MoveObject_ServerOnly(MapLocatableLookup[id], guidId);
            } catch {
            }
        }

        /// <summary>
        /// Ignores owners that are not a UniversalMapLocatable. Removing keys that are absent does
        /// nothing.
        /// </summary>
        private static void CleanupLocatable(IKillable owner) {
            if (owner is not UniversalMapLocatable mapLocatable) {
                return;
            }
            GuidLookup.Remove(mapLocatable.InstanceGuid);
            MapLocatableLookup.Remove(mapLocatable.InstanceGuid);
        }
    }
}
