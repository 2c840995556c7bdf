/*
 * Attaches field-of-view camera providers to a map locatable and keeps them following it across
 * the network. On the server, Init stores the owner, publishes the distance limits through
 * _distances and, once the owner is fully built, publishes the owner's NetworkObject through
 * _ownerObj. Clients wait for that reference to resolve, then for the owner to be built, and run
 * the same Init, taking distances from the replicated variable instead of the arguments. Outside
 * headless runs, Init adds components that make this object follow the owner's position and
 * rotation, and wires grab-to-move and map events that toggle the providers' update flags and
 * request a render two frames after a move ends. Despawn undoes those subscriptions, and a kill on
 * the server despawns the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using static _Absorber.App.Components.Absorber.Model.Components.GrabToMoveComponent;
using _Absorber.Core.AbsorberApp;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.Render;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using Component = UnityEngine.Component;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Absorber.Model.Components.FieldOfView
{
    [AbsLog("")]
    public class FieldOfViewVisualizationNetworkContainer : NetworkBehaviour, IViewshedTool
    {
        /// <summary>
        /// Parented to the owner's primary render layer element once the owner is fully built.
        /// </summary>
        [SerializeField] private RenderLayerElement renderLayer;
        private GrabToMoveBehavior _grabToMove;
        private List<FoVCamDataProvider> _providers;
        /// <summary>
        /// Each provider is first placed at local (0, 1.6, 0); the forward-anchor branch later
        /// resets this to zero.
        /// </summary>
        private const float DefaultProviderOffsetMeters = 1.6f;
        private UniversalMapLocatable _mapLocatable;
        private MatchPosition _matchPosition;
        private MatchRotation _matchRotation;
        /// <summary>
        /// Client-only owner that was found but not yet built; it is held so despawn can drop the
        /// pending subscription.
        /// </summary>
        private UniversalMapLocatable _pendingOwner;

        public void Init(IMapLocatable locatable, int maxDistance = 1500, int minDistance = 1)
        {
            // Entry point for the interface; any other locatable type is rejected with a warning
            // and nothing is set up.
            if (locatable is not UniversalMapLocatable mp) {
                Logger.Warning(this, "Attempted to register an invalid map locatable!");
                return;
            }
            
            Init(mp, maxDistance, minDistance);
        }

        public void Init(UniversalMapLocatable locatable, int maxDistance = 1500, int minDistance = 1)
        {
            _mapLocatable = locatable;
            // Only sets IsDevice to true; providers for non-device owners keep their existing
            // value.
            var isDevice = locatable is UniversalDevice;
            
            // Unity's default lookup, so only providers on active objects are collected.
            _providers = GetComponentsInChildren<FoVCamDataProvider>().ToList();
            foreach (var provider in _providers) {
                provider.transform.localPosition = Vector3.up * DefaultProviderOffsetMeters;
                if (isDevice) {
                    provider.IsDevice = true;
                }
            }

            // A missing GrabToMove is only logged; the move callbacks are simply never wired.
            if (!_mapLocatable.TryGetMapLocatableComponent(out _grabToMove)) {
                Logger.Warning(this, "Locatable was missing GrabToMove");
            }

            if (IsServer) {
                // Runs the built handler now if the owner is ready, otherwise waits for the event;
                // either way _ownerObj is written only once building completes.
                if (!_mapLocatable.IsFullyBuilt) {
                    _mapLocatable.OnFullyBuilt += MapLocatableOnOnFullyBuilt;
                }
                else {
                    MapLocatableOnOnFullyBuilt();
                }
                
                _distances.Value = new CamDistStruct() {
                    MinDist = minDistance,
                    MaxDist = maxDistance
                };
            
                _mapLocatable.OnKill += LocatableOnOnKill;
            }
            else {
                // Clients overwrite the arguments with the replicated values. For example, if the
                // server called Init with 500 and 5, a client calling Init(owner) with the
                // defaults 1500 and 1 ends up using 500 and 5.
                maxDistance = _distances.Value.MaxDist;
                minDistance = _distances.Value.MinDist;
            }
            
            // Headless runs stop here: no following, no providers update and no event wiring,
            // though the server-side network state above is already set.
            if (PlatformUtils.IsRunningHeadless) {
                return;
            }
            
            // Reused if Init runs again, so repeated calls do not stack duplicate components.
            if (_matchPosition == null) {
                _matchPosition = gameObject.AddComponent<MatchPosition>();
            }

            if (_matchRotation == null) {
                _matchRotation = gameObject.AddComponent<MatchRotation>();
            }
            
            _matchPosition.MatchType = MatchLogic.Vector3;
            // Default position target is the chaser container; the forward-anchor branch below can
            // replace it.
            _matchPosition.SetTarget(_mapLocatable.ChaserContainer.transform, Vector3.zero);
            _matchPosition.enabled = true;
            
            if (_matchPosition != null && _mapLocatable.RenderModel != null)
            {
                // Exact type match, so a subclass of FieldOfViewForwardAnchor in the blueprint
                // does not count.
                if (_mapLocatable.baseBlueprint.components.Any(x => x.GetType() == typeof(FieldOfViewForwardAnchor)))
                {
                    Logger.Debug(this, "Building map locatable " + _mapLocatable.name + " of type " +
                                       _mapLocatable.baseBlueprint.BlueprintName + " with forward FoV Anchor");
                    _matchPosition.SetTarget(_mapLocatable.RenderModel.ForwardAnchorPoint, Vector3.zero);

                    foreach (var provider in _providers)
                    {
                        // The anchor point already marks the viewpoint, so the 1.6 upward offset
                        // is dropped.
                        provider.transform.localPosition = Vector3.zero;
                    }
                }
            }
            
            // Follows the render container's rotation on all axes.
            _matchRotation.SetTarget(_mapLocatable.RenderContainer.transform, ZeroedAxis.None);
            _matchRotation.enabled = true;

            // An empty list still leaves position and rotation following enabled; only distances
            // and event wiring are skipped.
            if (_providers == null || _providers.Count == 0) {
                Logger.Warning(this, $"Field of view component is missing its provider!");
                return;
            }
            
            _providers.ForEach(x => x.maxDistRealWorld = maxDistance);
            _providers.ForEach(x => x.minDistRealWorld = minDistance);

            if (_grabToMove != null) {
                _grabToMove.OnMoveStart += GrabToMoveOnMoveStart;
                _grabToMove.OnFailedMove += GrabToMoveOnOnFailedMove;
                _grabToMove.OnSuccessfulMove += GrabToMoveOnOnSuccessfulMove;
            }

            _mapLocatable.EventHandler.SubscribeToEvent(EventType.OnInsideMap, OnInsideMap);
            _mapLocatable.EventHandler.SubscribeToEvent(EventType.OnOutsideMap, OnOutsideMap);

            // Subscribed only outside headless runs; the server-only LocatableOnOnKill above is a
            // separate handler.
            _mapLocatable.OnKill += MapLocatableOnOnKill;

            if (_mapLocatable.RenderModel != null)
            {
                _mapLocatable.RenderModel.SetModelOutline(true, OutlineRenderLayers.Build);
            }
        }

        /// <summary>
        /// Turns off the outline and the following but leaves the event subscriptions in place;
        /// those are removed on despawn.
        /// </summary>
        private void MapLocatableOnOnKill(IKillable owner)
        {
            if (_mapLocatable != null && _mapLocatable.RenderModel != null)
            {
                _mapLocatable.RenderModel.SetModelOutline(false, OutlineRenderLayers.Build);
            }

            if (_matchPosition != null)
            {
                _matchPosition.enabled = false;
            }

            if (_matchRotation != null)
            {
                _matchRotation.enabled = false;
            }
        }

        private void LocatableOnOnKill(IKillable owner) {
            // Despawns only when this container is actually spawned, so a kill before spawning or
            // after despawning does nothing here.
            if (NetworkObject != null && IsSpawned) {
                NetworkObject.Despawn();
            }
        }
        
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // The server sets itself up by calling Init directly, so only clients need to wait for
            // the owner.
            if (IsServer) {
                return;
            }

            // Tied to this object's destroy token so the wait ends if the container is destroyed
            // first.
            OnClientSpawn(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid OnClientSpawn(CancellationToken token) {
            NetworkObject no = null;
            // Polls every frame until the replicated reference resolves to a NetworkObject spawned
            // on this client.
            await UniTask.WaitUntil(() => _ownerObj.Value.TryGet(out no), cancellationToken: token);
            if (token.IsCancellationRequested) {
                return;
            }

            var ownerLocatable = no.GetComponent<UniversalMapLocatable>();
            if (ownerLocatable.IsFullyBuilt) {
                Init(ownerLocatable);
                MapLocatableOnOnFullyBuilt();
            }
            else {
                // Removed when it runs or when this container despawns; it only runs once the owner is built.
                _pendingOwner = ownerLocatable;
                ownerLocatable.OnFullyBuilt += PendingOwnerOnFullyBuilt;
            }
        }

        private void PendingOwnerOnFullyBuilt() {
            // The field is cleared before Init, so a repeated event call finds null and returns.
            var owner = _pendingOwner;
            if (owner == null) {
                return;
            }
            owner.OnFullyBuilt -= PendingOwnerOnFullyBuilt;
            _pendingOwner = null;
            Init(owner);
            MapLocatableOnOnFullyBuilt();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            if (_pendingOwner != null) {
                _pendingOwner.OnFullyBuilt -= PendingOwnerOnFullyBuilt;
                _pendingOwner = null;
            }

            // Withdraws any InheritTransform element registered under this container.
            JobScheduler.UpdateJobScheduler.Withdraw<InheritTransform, InheritTransformJobElement>(this);

            if (_matchPosition != null)
            {
                _matchPosition.enabled = false;
            }

            if (_matchRotation != null)
            {
                _matchRotation.enabled = false;
            }
            
            if (_grabToMove != null) {
                _grabToMove.OnMoveStart -= GrabToMoveOnMoveStart;
                _grabToMove.OnFailedMove -= GrabToMoveOnOnFailedMove;
                _grabToMove.OnSuccessfulMove -= GrabToMoveOnOnSuccessfulMove;
            }

            // Without an owner, Init never ran past its first line, so there is nothing further to
            // unsubscribe.
            if (_mapLocatable == null) {
                return;
            }
            
            // Also removes the server's pending built subscription in case the owner never
            // finished building.
            _mapLocatable.OnFullyBuilt -= MapLocatableOnOnFullyBuilt;
            _mapLocatable.EventHandler.UnsubscribeToEvent(EventType.OnInsideMap, OnInsideMap);
            _mapLocatable.EventHandler.UnsubscribeToEvent(EventType.OnOutsideMap, OnOutsideMap);
            
            if (_mapLocatable.RenderModel != null)
            {
                _mapLocatable.RenderModel.SetModelOutline(false, OutlineRenderLayers.Build);
            }
        }

        private void OnOutsideMap(AbsorberEventData eventData) {
            // Providers stop updating while the owner is outside the map and resume in
            // OnInsideMap.
            _providers?.ForEach(x => x.useUpdate = false);
        }

        private void OnInsideMap(AbsorberEventData eventData) {
            _providers?.ForEach(x => x.useUpdate = true);
        }

        private void GrabToMoveOnMoveStart() {
            // Providers update faster while the owner is being dragged.
            _providers?.ForEach(x => x.fastUpdate = true);
        }

        /// <summary>
        /// Both outcomes of a move are handled the same way: restore normal updates and take a
        /// fresh render.
        /// </summary>
        private void GrabToMoveOnOnSuccessfulMove() {
            if (_providers == null) {
                return;
            }       
            _providers.ForEach(x => x.fastUpdate = false);
            TakeRender().Forget();
        }

        private void GrabToMoveOnOnFailedMove() {
            if (_providers == null) {
                return;
            }
            _providers.ForEach(x => x.fastUpdate = false);
            TakeRender().Forget();
        }

        private async UniTaskVoid TakeRender() {
            // The render happens two frames later, for example a move ending on frame 100 renders
            // on frame 102, and is skipped if the container was destroyed meanwhile.
            await UniTask.DelayFrame(2);
            if (destroyCancellationToken.IsCancellationRequested || _providers == null) {
                return;
            }
            _providers.ForEach(x => x.DoRender());
        }

        private void MapLocatableOnOnFullyBuilt() {
            if (_mapLocatable == null) {
                return;
            }

            if (IsServer) {
                // Writing this reference is what releases clients waiting in OnClientSpawn.
                _ownerObj.Value = _mapLocatable.GetComponent<NetworkObject>();
            }
            
            renderLayer.SetElementParent(_mapLocatable.PrimaryRenderLayerElement);
            
            TakeRender().Forget();
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<FieldOfViewVisualizationNetworkContainer>());
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated )
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<FieldOfViewVisualizationNetworkContainer>());
        }
        
        /// <summary>
        /// Two ints sent as raw bytes; both sides must share this layout.
        /// </summary>
        struct CamDistStruct : INetworkSerializeByMemcpy {
            public int MinDist;
            public int MaxDist;
        }
        
        /// <summary>
        /// Default permissions let every client read it and only the server write it, so clients
        /// only ever read distances.
        /// </summary>
        private readonly NetworkVariable<CamDistStruct> _distances = new NetworkVariable<CamDistStruct>(default, NetworkVariableBase.DefaultReadPerm, NetworkVariableBase.DefaultWritePerm);
        /// <summary>
        /// Reference to the owner's NetworkObject, written by the server after the owner is fully
        /// built.
        /// </summary>
        private readonly NetworkVariable<NetworkObjectReference> _ownerObj = new NetworkVariable<NetworkObjectReference>(default, NetworkVariableBase.DefaultReadPerm, NetworkVariableBase.DefaultWritePerm);
    }
}
