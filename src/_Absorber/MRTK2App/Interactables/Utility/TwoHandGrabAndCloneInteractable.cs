/*
 * Lets a user pull a copy out of a map locatable with two hands. When a second hand presses, a
 * local preview of the mesh and a tooltip are created and follow that hand each frame, while the
 * factory bridge is asked to build a networked copy of the owner's save state. After release or
 * cancellation, the preview's position becomes a map location. The code waits for the build
 * callback, then moves the built locatable there or destroys it. Init must run first, since
 * presses are ignored while the spawn source is null, and per-grab state is keyed by a random long
 * guid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Extensions.TransformUtility;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.MRTK2App.Interactables.Impl;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace _Absorber.MRTK2App.Interactables.Utility {
    [AbsLog("")]
    public class TwoHandGrabAndCloneInteractable : AbsorberInteractable, ITwoHandGrabAndClone {
        /// <summary>
        /// Supplies the starting pose and the save state for the clone, and its kill event cancels
        /// spawning.
        /// </summary>
        private UniversalMapLocatable _owner;

        private MapLocatableFactoryBlueprint _factoryBlueprint;

        /// <summary>
        /// Pointers currently pressed on this object, in press order; index 1 is the hand the
        /// preview follows.
        /// </summary>
        private List<IMixedRealityPointer> _handPointer =
            new List<IMixedRealityPointer>();

        /// <summary>
        /// Per guid, whether the build callback has fired: set false before the build request and
        /// true in OnLocatableBuild.
        /// </summary>
        private Dictionary<long, bool> _callbackDict = new Dictionary<long, bool>();

        private float _initialDist;

        private int _handCount;

        private MixedRealityPointerEventData _spoofPointerEvent;

        private bool _interacting;

        /// <summary>
        /// Built locatables keyed by guid; entries are removed when a grab finishes, so OnDestroy
        /// only asks the server to destroy copies whose grab was still pending.
        /// </summary>
        private Dictionary<long, NetworkObjectReference> _locatableLookup =
            new Dictionary<long, NetworkObjectReference>();

        private Vector3 _handMidPoint;

        private AssetReference _meshReference;

        private GameObject _tooltipPrefab;

        private const float CLONE_DEADZONE = 0.2f;

        private AudioClip _actionAudio;

        /// <summary>
        /// Offset from the second hand to the tooltip, expressed in that hand's rotation frame so
        /// the preview keeps its pose relative to the hand as it turns.
        /// </summary>
        private Vector3 _delta;

        private float _tooltipDelta;

        /// <summary>
        /// Linked to this component's destroy token and cancelled when the owner is killed; it ends
        /// the follow loop and pending waits.
        /// </summary>
        private CancellationTokenSource _spawnSource;

        private GameObject _cloneInst;

        private GameObject _tooltipInst;

        private void OnDestroy() {
            if (_cloneInst != null) Destroy(_cloneInst);
            if (_tooltipInst != null) Destroy(_tooltipInst);
            foreach (NetworkObjectReference objRef in _locatableLookup.Values) {
                if (objRef.TryGet(out NetworkObject networkObject)
                    && networkObject.TryGetComponent(out UniversalNetworkedMapLocatableBridge bridge))
                    MapLocatableFactoryNetworkBridge.Instance.DestroyGenerated_ServerRpc(bridge);
            }
        }

        public override void OnPointerUp(MixedRealityPointerEventData data) {
            // Only pointers that were recorded on press are counted down, so stray releases leave
            // the count intact.
            if (!_handPointer.Contains(data.Pointer)) return;
            _handCount--;
            _handPointer.Remove(data.Pointer);
            _interacting = false;
            _handMidPoint = Vector3.negativeInfinity;
        }

        public override void OnPointerDown(MixedRealityPointerEventData data) {
            // Repeat presses from the same pointer and any press before Init are ignored.
            if (_handPointer.Contains(data.Pointer) || _spawnSource == null) return;
            _handCount++;
            _handPointer.Add(data.Pointer);
            // Only a press that brings the count to two or more while no grab is running starts a
            // grab, measured from the first two pointers.
            if (_handCount <= 1 || _interacting) return;
            _spoofPointerEvent = data;
            _initialDist = Vector3.Distance(_handPointer[0].Position, _handPointer[1].Position);
            _handMidPoint = (_handPointer[0].Position + _handPointer[1].Position) / 2;
            _interacting = true;
            GrabAndClone(_spawnSource.Token).Forget();
        }

        private async UniTaskVoid GrabAndClone(CancellationToken token) {
            StaticAudioPlayer.PlaySound(_actionAudio, _owner.RenderContainer.transform.position);
            // The mesh is loaded by the addressable loader under the clone's own transform, so the
            // clone can be positioned right away.
            _cloneInst = new GameObject($"{_factoryBlueprint.BlueprintName}'s Clone");
            _cloneInst.GetOrAddComponent<AddressableContentLoader>()
                      .LoadContent(_meshReference, _cloneInst.transform);
            if (_cloneInst == null) {
                Logger.Error(this, $"Failed to instantiate {_meshReference}");
                return;
            }

            _tooltipInst = Instantiate(_tooltipPrefab, _cloneInst.transform);
            // Local copies let the cleanup at the end destroy this grab's objects even if a later
            // grab overwrites the fields.
            GameObject cloneInst = _cloneInst;
            GameObject tooltipInst = _tooltipInst;
            Transform owner = _owner.RenderContainer.transform;
            _cloneInst.transform.SetPositionAndRotation(owner.position, owner.rotation);
            _cloneInst.transform.localScale = owner.localScale;
            // For example, with the clone at height 1.5 and the hand at 1.0, the delta is 0.5: the
            // tooltip drops 0.5 and the clone is later kept 0.5 above it.
            Vector3 thirdHand = _cloneInst.transform.position - _handPointer[1].Position;
            _tooltipDelta = thirdHand.y;
            _tooltipInst.transform.position -= Vector3.up * _tooltipDelta;
            // Detached so the tooltip can follow the hand on its own, and the clone is then placed
            // relative to it.
            _tooltipInst.transform.parent = null;
            _delta = Quaternion.Inverse(_handPointer[1].Rotation)
                     * (_tooltipInst.transform.position - _handPointer[1].Position);
            long guid = ConversionHelper.GetRandomLongGuid();
            _callbackDict[guid] = false;
            // The copy is built from the owner's saved state under a fresh instance guid, with its
            // locatable info reset to default.
            MapLocatableSaveState saveState = _owner.GetSaveState(true);
            saveState.locatableInfo = default;
            saveState.instanceGuid = guid;
            MapLocatableFactoryNetworkBridge.Instance.BuildLocatable(
                saveState,
                OnLocatableBuild);
            // The loop ends once interaction has stopped and at most one pointer remains; owner
            // scale is reapplied every frame.
            while (!token.IsCancellationRequested && (_interacting || _handPointer.Count > 1)) {
                _tooltipInst.transform.position = _handPointer[1].Position
                                                  + _handPointer[1].Rotation * _delta;
                _cloneInst.transform.localScale = owner.localScale;
                _cloneInst.transform.position = _tooltipInst.transform.position
                                                + Vector3.up * _tooltipDelta;
                await UniTask.NextFrame(token);
            }

            _interacting = false;
            // The location is captured before waiting, so the drop point is where the hands let
            // go.
            NetworkLocation pos = LocationMapService.Instance.WorldToMapLocation(
                cloneInst.transform.position);
            // Both the flag and the lookup entry are set together in OnLocatableBuild; if the
            // token cancels, this wait throws and the steps below are not reached.
            await UniTask.WaitUntil(
                () => _callbackDict[guid] && _locatableLookup.ContainsKey(guid),
                cancellationToken: token);
            if (_locatableLookup[guid].TryGet(out NetworkObject locatable)) {
                // A clone that cannot be placed is destroyed on the server instead of being left
                // at the owner's spot.
                if (!await SpawnClone(locatable, cloneInst, pos, token)) CleanClone(locatable);
            }

            _callbackDict.Remove(guid);
            _locatableLookup.Remove(guid);
            Destroy(cloneInst);
            Destroy(tooltipInst);
        }

        /// <summary>
        /// Returns true only after the move RPC is sent. It returns false if the drop point is
        /// outside the camera height box, or if the locatable despawns or the token cancels during
        /// either wait. Ownership is handed back one frame before the move.
        /// </summary>
        private async UniTask<bool> SpawnClone(
            NetworkObject locatable,
            GameObject clone,
            Location pos,
            CancellationToken token) {
            Vector3 newPos = LocationMapService.Instance.MapToWorldPosition(pos);
            if (!CamHeightData.Instance.IsPositionInBox(newPos)) return false;
            UniversalMapLocatable mapLocatable = locatable.GetComponent<UniversalMapLocatable>();
            UniversalNetworkedMapLocatableBridge networkBridge = mapLocatable.NetworkBridge;
            CancellationToken locToken = CancellationTokenSource
                                         .CreateLinkedTokenSource(
                                              networkBridge.GetCancellationTokenOnDespawn(),
                                              token)
                                         .Token;
            if (await UniTask.WaitUntil(() => mapLocatable.IsFullyBuilt, cancellationToken: locToken)
                    .SuppressCancellationThrow()) return false;
            locatable.GetComponent<NetworkObjectOwnershipManager>()
                     .ReturnOwnership(this);
            if (await UniTask.NextFrame(locToken).SuppressCancellationThrow()) return false;
            Transform mapTransform = ActiveMap.Current.transform;
            // Yaw around the map's up axis between the map's forward and the clone's forward; a
            // clone turned 90 degrees right gives Quaternion.Euler(0, 90, 0).
            float dir = Vector3.SignedAngle(
                mapTransform.forward,
                clone.transform.forward,
                mapTransform.up);
            MapLocatableFactoryNetworkBridge.Instance.MoveGeneratedLocatable_ServerRpc(
                networkBridge,
                _factoryBlueprint.defaultLocationAuthority,
                pos.ToNetworkLocation(),
                Quaternion.Euler(0, dir, 0));
            return true;
        }

        private void CleanClone(NetworkObject networkObject) {
            UniversalNetworkedMapLocatableBridge locatableBridge =
                networkObject.GetComponent<UniversalNetworkedMapLocatableBridge>();
            MapLocatableFactoryNetworkBridge.Instance.DestroyGenerated_ServerRpc(locatableBridge);
        }

        private void OnLocatableBuild(long guid, NetworkObjectReference locatableReference) {
            // Add throws on a repeated guid; each grab draws a new random guid.
            _locatableLookup.Add(guid, locatableReference);
            _callbackDict[guid] = true;
        }

        public override void OnManipulationEnd(ManipulationEventData data) { }

        public override void OnManipulationStart(ManipulationEventData data) { }

        public void Init(
            MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable owner,
            AssetReference meshPrefab,
            GameObject tooltipPrefab,
            AudioClip actionSound) {
            _factoryBlueprint = blueprint;
            _owner = owner;
            _meshReference = meshPrefab;
            _tooltipPrefab = tooltipPrefab;
            _actionAudio = actionSound;
            // Linking to the destroy token means destroying this component also cancels any grab
            // in progress.
            _spawnSource =
                CancellationTokenSource
                    .CreateLinkedTokenSource(destroyCancellationToken);
            _owner.OnKill += OwnerOnOnKill;
        }

        private void OwnerOnOnKill(IKillable owner) {
            // The pattern check skips a second cancel when the owner is killed again or the source
            // is already cancelled.
            if (_spawnSource is { IsCancellationRequested: false })
                _spawnSource.Cancel();
        }

        #region Logger

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(
            () => ZLog.GetLogger<
                TwoHandGrabAndCloneInteractable>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Replaces a logger created earlier so it is not reused if static fields survive into the
        /// next play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() {
            if (_loggerLazy.IsValueCreated) {
                _loggerLazy = new Lazy<ILogger>(
                    () => ZLog.GetLogger<
                        TwoHandGrabAndCloneInteractable>());
            }
        }

        #endregion
    }
}
