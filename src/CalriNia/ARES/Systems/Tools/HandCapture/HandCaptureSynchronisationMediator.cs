/*
 * Keeps hand captures the same for every user in a multi-user session by sending remote method
 * calls through the multi-user service. When a session is created, the local snapshots get network
 * ids. A joining client clears its own snapshots and asks the host for its state. The host waits
 * until each snapshot has a network id, then sends two binary blobs: the serialized capture list
 * and a map from hand id to network id. Receivers rebuild the captures through the hand capture
 * serializer, register the same network ids, and record them as remote so they can be removed when
 * the session ends. While a user drags a snapshot, its local transform is broadcast every frame,
 * and deletions are broadcast by id; every handler drops calls whose issuer is the local
 * connection, so a call that reaches its own sender does nothing.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.Services.MultiUser;
using Sirenix.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    /// <summary>
    /// Synchronises the hand captures and the manipulation of their objects between the users of a session
    /// </summary>
    public class HandCaptureSynchronisationMediator : BasePanelMediator
    {
        /// <summary>
        /// Resolved through the scene management mediator on every access, so it always gives the
        /// serializer that mediator holds at the time; it may be null, which is why callers use the
        /// null-conditional operator.
        /// </summary>
        private HandCaptureSerializer _handCaptureSerializer => _sceneManagementMediator.HandCaptureSerializer;

        [Inject] private SceneManagementMediator _sceneManagementMediator = default;

        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator = default;

        private GameObject _currentManipulatingObject = null;
        private bool _isManipulatingObject = false;

        /// <summary>
        /// Resolved in Initialize and cast to the concrete type because Role, RemoteMethod and
        /// NetworkReferenceRegistry are used on it; it stays null until Initialize runs, which
        /// IsCanSendRPC and OnDestroy check for.
        /// </summary>
        private MultiUserService _multiUserService;

        /// <summary>
        /// Becomes true once the host state has been applied on this client, so a repeated host
        /// reply is ignored; it is reset when the session is left.
        /// </summary>
        private bool _isOnConnectedDataReceived = false;

        /// <summary>
        /// Ids of captures built from remote data; RemoveAllRemoteHandCaptures deletes exactly
        /// these when the session is left, so captures made locally stay.
        /// </summary>
        private readonly List<string> _allRemoteHandCapturesId = new();

        [SerializeField]
        private HierarchySynchronizationMediator _hierarchySynchronizationMediator;

        #region General initialization methods

        public override void Initialize()
        {
            base.Initialize();
            // Initialize must run before any public method here, since they all go through
            // _multiUserService; until then IsCanSendRPC returns false.
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>(null, true);
            _multiUserService.SessionCreated += OnServerStarted;
            _multiUserService.SessionClosed += OnServerShutdown;
            _multiUserService.SessionJoined += OnConnectedToHost;
            _multiUserService.DisconnectedFromSession += OnDisconnectedFromHost;
            _multiUserService.ConnectionStateChanged += OnConnectionStateChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_multiUserService != null)
            {
                _multiUserService.SessionCreated -= OnServerStarted;
                _multiUserService.SessionClosed -= OnServerShutdown;
                _multiUserService.SessionJoined -= OnConnectedToHost;
                _multiUserService.DisconnectedFromSession -= OnDisconnectedFromHost;
                _multiUserService.ConnectionStateChanged -= OnConnectionStateChanged;
            }
        }

        #endregion General initialization methods

        #region MP Room Management methods

        /// <summary>
        /// True when the call came from this connection; each remote handler uses it to skip its
        /// own broadcast, which would otherwise re-add captures already present or feed a transform
        /// back onto the object being dragged.
        /// </summary>
        private bool IsSameRPCSender(int originalIssuerID) => originalIssuerID == _multiUserService.LocalConnectionId;

        /// <summary>
        /// Guard used by every public sender: with no service, or outside a session, they return
        /// before touching any local state.
        /// </summary>
        public bool IsCanSendRPC() => _multiUserService != null && _multiUserService.IsInSession;

        /// <summary>
        /// On the side that creates the session, every existing snapshot is given a network id, so
        /// later state requests can map hand ids to network ids.
        /// </summary>
        private void OnServerStarted(SessionInfo sessionInfo)
        {
            var handSnapshots = _handCapturePanelGUIMediator.HandSnapshotList.ToList();

            RequestNetworkId(handSnapshots);
        }

        private void OnDisconnectedFromHost()
        {
        }

        private void OnServerShutdown()
        {
        }

        private void OnConnectionStateChanged(ConnectionState connectionState)
        {
            // Any connection change that leaves the session removes the captures received from
            // others and allows a fresh host state to be accepted on the next join. Exceptions are
            // logged and rethrown, so they still reach whoever raised the event.
            if (!_multiUserService.IsInSession)
            {
                try
                {
                    RemoveAllRemoteHandCaptures();
                    _isOnConnectedDataReceived = false;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Called on client when it has joined a session; requests the server state
        /// </summary>
        /// <param name="sessionInfo"></param>
        private void OnConnectedToHost(SessionInfo sessionInfo)
        {
            // Only a client asks for state; the host joining its own session returns here.
            if (_multiUserService.Role != MultiUserRole.Client)
                return;

            // Make sure there are no existing hand captures left on client
            _handCapturePanelGUIMediator.RemoveAllHandSnapshots(false);

            // Request server state
            _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost), new object[]{
                _multiUserService.LocalConnectionId
            });
        }

        /// <summary>
        /// Every receiver of the request runs this, but only the host answers, and only while the
        /// panel mediator and its data container exist. The awaited map can take several frames,
        /// because each snapshot must have a network id first. The reply is not addressed by
        /// issuerId; clients that already hold state drop it through _isOnConnectedDataReceived.
        /// </summary>
        private async Task RPC_RequestStateFromHost(int issuerId)
        {
            if (_multiUserService.Role != MultiUserRole.Host) return;

            if (_handCapturePanelGUIMediator == null || _handCapturePanelGUIMediator.HandCaptureDataContainer == null)
            {
                return;
            }

            var handSnapshots = _handCapturePanelGUIMediator.HandSnapshotList.ToList();

            // Send a serialization of all hand captures
            var objectToNetworkIdMap = await GetObjectToNetworkIdMapAsync(handSnapshots);
            // Odin binary serialization; the receiver reads it back as Dictionary<string, uint> in
            // the same format. Captures and ids travel as separate blobs and are joined again by
            // hand id.
            var networkIdByteData = SerializationUtility.SerializeValue(objectToNetworkIdMap, DataFormat.Binary);

            var byteData = SerializationUtility.SerializeValue(_handCapturePanelGUIMediator.HandCaptureDataContainer.GetList, DataFormat.Binary);

            _multiUserService.RemoteMethod(this, nameof(RPC_ReceiveCurrentStateOfHost), new object[]{
                _multiUserService.LocalConnectionId,
                byteData,
                networkIdByteData,
            });
        }

        private void RPC_ReceiveCurrentStateOfHost(int issuerId, byte[] serializedData, byte[] networkIdByteData)
        {
            // A client applies the host state once per session; a host, or a client that already
            // has state, ignores it.
            if (_multiUserService.Role != MultiUserRole.Client || _isOnConnectedDataReceived) return;

            ReceiveHandSnapshots(issuerId, serializedData, networkIdByteData);
            // Set after ReceiveHandSnapshots returns, even if that method returned early on null
            // data.
            _isOnConnectedDataReceived = true;
        }

        /// <summary>
        /// Serializes Hand captures known to the server and sends them to clients
        /// </summary>
        public async Task RPC_SendHandSnapshots(List<HandCaptureData> handCapturesDataList)
        {
            // Outside a session nothing is sent and no network ids are requested.
            if (!IsCanSendRPC()) return;

            // handIds is a lazy query evaluated again for each snapshot in the filter below: 4
            // captures and 10 snapshots give up to 40 comparisons.
            IEnumerable<string> handIds = handCapturesDataList.Select(i => i.Id);
            List<HandSnapshot> handSnapshots = _handCapturePanelGUIMediator.HandSnapshotList.Where(i => handIds.Contains(i.HandId)).ToList();

            // Ids are requested before the wait, so GetObjectToNetworkIdMapAsync has something to
            // wait for.
            RequestNetworkId(handSnapshots);

            // Await NetworkId assignment.
            var objectToNetworkIdMap = await GetObjectToNetworkIdMapAsync(handSnapshots);
            var networkIdByteData = SerializationUtility.SerializeValue(objectToNetworkIdMap, DataFormat.Binary);

            var handCaptureByteData = SerializationUtility.SerializeValue(handCapturesDataList, DataFormat.Binary);

            // Calls ReceiveHandSnapshots directly rather than the join path, so a receiver applies
            // it even if it already took the host state; the sender skips it through the issuer
            // check.
            _multiUserService.RemoteMethod(this, nameof(ReceiveHandSnapshots), new object[]{
                _multiUserService.LocalConnectionId,
                handCaptureByteData,
                networkIdByteData,
            });
        }

        private void RequestNetworkId(List<HandSnapshot> handSnapshots)
        {
            // Both lists are projected from the same snapshot list, so index i in each refers to
            // the same snapshot, as AssignToolsObjectNetworkIds receives them.
            var handIdsHash = Enumerable.Select(handSnapshots, i => i.HandId.GetHashCode()).ToList();
            var handSnapshotsGameObject = Enumerable.Select(handSnapshots, i => i.gameObject).ToList();

            _hierarchySynchronizationMediator.AssignToolsObjectNetworkIds(handSnapshotsGameObject, handIdsHash);
        }

        private async UniTask<Dictionary<string, uint>> GetObjectToNetworkIdMapAsync(List<HandSnapshot> handSnapshots)
        {
            var objectToNetworkIdMap = new Dictionary<string, uint>();

            foreach (HandSnapshot handSnapshot in handSnapshots)
            {
                // Checks once per player loop frame until the service knows a network id for this
                // object. Snapshots are waited on one after another, with no timeout: if an id
                // never arrives, the caller never continues.
                await UniTask.WaitUntil(
                    () => _multiUserService.TryGetIdByReference(handSnapshot.gameObject, out _));

                var objectId = handSnapshot.HandId;
                // Reads the id the wait has just confirmed. Two snapshots with the same HandId
                // would make Add throw.
                _multiUserService.TryGetIdByReference(handSnapshot.gameObject, out var networkId);
                objectToNetworkIdMap.Add(objectId, networkId);
            }

            return objectToNetworkIdMap;
        }

        /// <summary>
        /// Deserializes the hand captures List and passes it to the hand serializer responsible for instantiating
        /// hand captures in scene
        /// </summary>
        /// <param name="issuerId">ID of the owner of byte string containing serialized hand captures</param>
        /// <param name="handCaptureByteData">Serialized hand captures</param>
        /// <param name="networkIdByteData">serialized hand capture object to network object id map</param>
        private void ReceiveHandSnapshots(int issuerId, byte[] handCaptureByteData, byte[] networkIdByteData)
        {
            // The sender already has these captures.
            if (IsSameRPCSender(issuerId))
                return;

            if (handCaptureByteData == null || networkIdByteData == null)
                return;

            var handCapturesDataList =
                SerializationUtility.DeserializeValue<List<HandCaptureData>>(handCaptureByteData, DataFormat.Binary);

            if (handCapturesDataList == null)
                return;

            // Drops entries that would break matching by id: three received captures, one with a
            // null Id, leaves two to build.
            handCapturesDataList.RemoveAll(i => i == null || i.Id == null);

            var handCaptureIdList = handCapturesDataList.Select(i => i.Id).ToList();

            (_handCapturePanelGUIMediator.HandCaptureDataContainer ?? new HandCaptureDataContainer()).HandCaptureDataList.AddRange(handCapturesDataList);

            // The serializer is initialized before every use. Without a serializer no objects are
            // built, but the ids are still recorded as remote.
            _handCaptureSerializer?.Initialize(_sceneManagementMediator);

            _handCaptureSerializer?.DeserializeHandSnapshots(false, handCapturesDataList);

            // Recorded as remote so that leaving the session deletes them.
            _allRemoteHandCapturesId.AddRange(handCaptureIdList);

            var objectIdToNetworkIdMap = SerializationUtility.DeserializeValue<Dictionary<string, uint>>(
                networkIdByteData, DataFormat.Binary);

            if (objectIdToNetworkIdMap == null)
                return;

            // Runs after the captures are built, so the new snapshots are in HandSnapshotList and
            // can be matched.
            BindObjectToNetworkId(objectIdToNetworkIdMap);
        }

        private void BindObjectToNetworkId(Dictionary<string, uint> objectIdToNetworkIdMap)
        {
            // Only snapshots that exist locally with a HandId in the map get an id; map entries
            // with no snapshot are skipped.
            List<HandSnapshot> matchedSnapshots =
                _handCapturePanelGUIMediator.HandSnapshotList
                    .Where(i => objectIdToNetworkIdMap.Keys.Contains(i.HandId))
                    .ToList();

            // networkIds and objects are both projected from matchedSnapshots, so they line up
            // index by index for RegisterNewNetworkIds.
            List<uint> networkIds = matchedSnapshots.Select(i => objectIdToNetworkIdMap[i.HandId]).ToList();

            List<GameObject> objects = matchedSnapshots.Select(j => j.gameObject).ToList();

            _multiUserService.RegisterNewNetworkIds(objects, networkIds);
        }

        /// <summary>
        /// Starts manipulating the specified hand object and tells the other users about it
        /// </summary>
        /// <param name="handObject"></param>
        /// <param name="handId"></param>
        public void StartManipulation(GameObject handObject, string handId)
        {
            // Sets the object and flag that drive the broadcast in Update, then tells the others
            // which snapshot is moving, so their SyncTransform targets the same object.
            if (!IsCanSendRPC()) return;
            _currentManipulatingObject = handObject;
            _isManipulatingObject = true;
            _multiUserService.RemoteMethod(this, nameof(AssignManipulatingObject), new object[]{
                handId,
                _multiUserService.LocalConnectionId
            });
        }

        /// <summary>
        /// Finds hand pose object with specified id
        /// </summary>
        /// <param name="id">Id of the hand capture</param>
        /// <param name="issuerId"></param>
        private void AssignManipulatingObject(string id, int issuerId)
        {
            // The sender already set its own target.
            if (IsSameRPCSender(issuerId))
                return;
            var handSnapshot = _handCapturePanelGUIMediator.GetHandSnapshotById(id);
            if (handSnapshot == null)
                return;
            // Receivers only record the target and leave _isManipulatingObject false, so they
            // never broadcast this object back.
            _currentManipulatingObject = handSnapshot.transform.gameObject;
        }

        /// <summary>
        /// Sends Updates transform info periodically
        /// </summary>
        private void Update()
        {
            // Sends on every frame while the flag is set; nothing limits the rate.
            if (_isManipulatingObject && _currentManipulatingObject != null)
            {
                Transform manipulatedTransform = _currentManipulatingObject.transform;

                // Fixed order: 0 position, 1 rotation as Euler angles, 2 scale. A 90° turn about Y
                // goes out as (0, 90, 0) and comes back through Quaternion.Euler.
                var transformData =
                    new Vector3[3]
                    {
                       manipulatedTransform.localPosition,
                       manipulatedTransform.localRotation.eulerAngles,
                       manipulatedTransform.localScale
                    };
                
                _multiUserService.RemoteMethod(this, nameof(SyncTransform), new object[]{
                    transformData,
                    _multiUserService.LocalConnectionId
                });
            }
        }

        /// <summary>
        /// Ends the current manipulation
        /// </summary>
        public void EndManipulation()
        {
            if (!IsCanSendRPC()) return;
            // Stops the local broadcast; receivers keep their last target until another
            // AssignManipulatingObject arrives.
            _isManipulatingObject = false;
            _currentManipulatingObject = null;
        }

        /// <summary>
        /// Syncronizes hand pose object transform with reference
        /// </summary>
        /// <param name="transformData">Local position, euler rotation and local scale</param>
        /// <param name="originalIssuerId"></param>
        private void SyncTransform(Vector3[] transformData, int originalIssuerId)
        {
            // The sender's object already has this transform.
            if (IsSameRPCSender(originalIssuerId))
                return;

            // Needs all three entries; a shorter array is dropped.
            if (transformData == null || transformData.Length < 3)
                return;

            var transformInfo = new TransformInfo()
            {
                LocalPosition = transformData[0],
                LocalRotation = Quaternion.Euler(transformData[1]),
                LocalScale = transformData[2]
            };

            // Applied to the object last set by AssignManipulatingObject, not looked up by id, so
            // it depends on that call arriving first.
            SyncRemoteMovement(transformInfo);
        }

        /// <summary>
        /// Guards the three transform writes in SyncRemoteMovement.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Clones the reference transform onto a pose object
        /// </summary>
        /// <param name="transformInfo"></param>
        private void SyncRemoteMovement(TransformInfo transformInfo)
        {
            // Movement that arrives before any target has been assigned is logged and dropped.
            if (_currentManipulatingObject == null)
            {
                Debug.LogError("No Hand pose object could be found for syncing remote movement");
                return;
            }
            lock (_lock)
            {
                var manipulatedTransform = _currentManipulatingObject.transform;
                manipulatedTransform.localPosition = transformInfo.LocalPosition;
                manipulatedTransform.localRotation = transformInfo.LocalRotation;
                manipulatedTransform.localScale = transformInfo.LocalScale;
            }

        }

        /// <summary>
        /// Sends a message to delete the hand capture with specified id
        /// </summary>
        /// <param name="handId"></param>
        public void RPC_SyncHandObjectDeletion(string handId)
        {
            // The delete message goes out first; this method then releases only the network id of
            // the local snapshot.
            if (!IsCanSendRPC()) return;
            _multiUserService.RemoteMethod(this, nameof(SyncHandObjectDeletion), new object[]{
                handId,
                _multiUserService.LocalConnectionId
            });

            // Remove target IDs
            HandSnapshot targetHandSnapshot = _handCapturePanelGUIMediator.HandSnapshotList.FirstOrDefault(i => i.HandId == handId);
            if (targetHandSnapshot == null) return;

            // Only a snapshot that has a network id releases it: the object leaves the reference
            // registry and the id is handed back to the service.
            if (_multiUserService.TryGetIdByReference(targetHandSnapshot.gameObject, out var targetHandNetworkId))
            {
                _multiUserService.NetworkReferenceRegistry.RemoveGameObject(targetHandSnapshot.gameObject);
                _multiUserService.ReleaseNetworkIds(new[] { targetHandNetworkId });
            }
        }

        /// <summary>
        /// Deletes specified hand capture on mp
        /// </summary>
        /// <param name="handId"></param>
        /// <param name="issuerId"></param>
        private void SyncHandObjectDeletion(string handId, int issuerId)
        {
            if (IsSameRPCSender(issuerId))
                return;

            // Receivers delete by hand id through the panel mediator.
            _handCapturePanelGUIMediator.DeleteHandSnapshot(handId);
        }

        /// <summary>
        /// Removes all hand captures mp
        /// </summary>
        public void RPC_SyncAllHandsDeletion()
        {
            // Outside a session nothing is sent.
            if (!IsCanSendRPC()) return;

            _multiUserService.RemoteMethod(this, nameof(DeleteAllHandObjects), new object[]{
                _multiUserService.LocalConnectionId
            });
        }

        /// <summary>
        /// Deletes all hand capture objects
        /// </summary>
        /// <param name="issuerId"></param>
        private void DeleteAllHandObjects(int issuerId)
        {
            if (IsSameRPCSender(issuerId))
                return;
            // Removes every snapshot on the receiver, including ones made locally, not only remote
            // ones.
            _handCapturePanelGUIMediator.RemoveAllHandSnapshots(false);
        }

        private void RemoveAllRemoteHandCaptures()
        {
            // No remote captures means nothing to delete.
            if (_allRemoteHandCapturesId.Count == 0)
                return;

            foreach (string handId in _allRemoteHandCapturesId)
            {
                _handCapturePanelGUIMediator.DeleteHandSnapshot(handId);
            }
            // Cleared after deleting, so the next session starts with an empty list.
            _allRemoteHandCapturesId.Clear();
        }

        #endregion MP Room Management methods
    }
}
