/*
 * Keeps annotations consistent across a multi-user session by sending local annotation changes to
 * the other peers as remote method calls through the multi-user service, and by applying the calls
 * it receives. Each outgoing call passes the sender's connection id as its last argument, and
 * every receiving handler returns early when that id is its own, so only other peers act on it.
 * When a client joins, it clears its annotations and asks the host, which replies with every
 * annotation plus a map from annotation id to network id; the client recreates the annotations and
 * registers those ids. Ids of annotations received this way are recorded so that exactly those can
 * be deleted when the session ends, and an object being dragged has its transform streamed every
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.Transforms;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationSynchronisationMediator : BasePanelMediator
    {
        /// <summary>
        /// Resolved in Initialize with an explicit cast, so the concrete type must be
        /// MultiUserService or the cast throws.
        /// </summary>
        private MultiUserService _multiUserService;
        [Inject] private AnnotationManager _annotationManager;
        /// <summary>
        /// Assigns network ids to annotation game objects before they are announced to peers.
        /// </summary>
        [SerializeField] private HierarchySynchronizationMediator _hierarchySynchronizationMediator;

        /// <summary>
        /// Textbar whose text was last sent by RPC_TextbarValueChanged; RPC_TextbarEndEdit reads it
        /// to know which id to close, then clears it.
        /// </summary>
        private TextbarNotationObject _textbarNotationObject;
        /// <summary>
        /// While this is non-null, Update broadcasts its transform every frame; StartManipulation
        /// sets it and EndManipulation clears it.
        /// </summary>
        private BaseDrawObject _currentManipulatingObject;
        /// <summary>
        /// Keyed by the remote issuer's connection id, so several peers can move different objects
        /// at the same time; a peer starting a new manipulation overwrites its own entry.
        /// </summary>
        private readonly Dictionary<int, BaseDrawObject> _remoteManipulatingObjects = new();

        /// <summary>
        /// Makes a client apply the host's full snapshot once per session; it is reset when the
        /// session is left so that a later join accepts a snapshot again.
        /// </summary>
        private bool _isOnConnectedDataReceived;
        /// <summary>
        /// Ids of annotations created from remote data, used by RemoveRemoteAnnotationsAsync so
        /// that local annotations survive leaving the session.
        /// </summary>
        private readonly List<string> _allRemoteAnnotationsId = new();
        private Dictionary<string, uint> _objectIdToNetworkIdMap = new();
        /// <summary>
        /// Read from the annotation manager on every access, so it always reflects the current set
        /// of annotations.
        /// </summary>
        private List<BaseDrawObject> _allAnnotationObjects => _annotationManager.AllAnnotationObjects;

        /// <summary>
        /// Subscriptions are made here rather than at construction; OnDestroy removes them.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _multiUserService = (MultiUserService) CalnoDex.GetService<ICalriNiaMultiUserService>();
            _multiUserService.SessionCreated += MultiUserService_SessionCreated;
            _multiUserService.SessionJoined += MultiUserService_SessionJoined;
            _multiUserService.ConnectionStateChanged += MultiUserService_ConnectionStateChanged;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Covers the case where the object is destroyed before Initialize has run.
            if (_multiUserService != null)
            {
                _multiUserService.SessionCreated -= MultiUserService_SessionCreated;
                _multiUserService.SessionJoined -= MultiUserService_SessionJoined;
                _multiUserService.ConnectionStateChanged -= MultiUserService_ConnectionStateChanged;
            }
        }

        /// <summary>
        /// Receivers use this to skip calls they issued themselves, because the issuer id travels
        /// with every call.
        /// </summary>
        private bool IsSameRPCSender(int originalIssuerID)
        {
            return originalIssuerID == _multiUserService.LocalConnectionId;
        }

        private bool IsCanSendRPC()
        {
            // The property pattern is false both when the service is null and when it is not in a
            // session.
            return _multiUserService is {IsInSession: true};
        }

        #region Connection and Initial Setup

        /// <summary>
        /// Raised for any state change, but it only acts once the service is no longer in a
        /// session. Exceptions are logged and then rethrown from this async void handler.
        /// </summary>
        private async void MultiUserService_ConnectionStateChanged(ConnectionState obj)
        {
            if (_multiUserService.IsInSession)
                return;
            try
            {
                // this will happen at the end of the session or if connection lost
                await RemoveRemoteAnnotationsAsync();
                // Cleared only after cleanup so that the next join accepts the host's snapshot.
                _isOnConnectedDataReceived = false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        private async UniTask RemoveRemoteAnnotationsAsync()
        {
            if (_allRemoteAnnotationsId.Count == 0)
                return;

            // The matches are copied to a list first, so the loop does not enumerate the manager's
            // live list while deletions run.
            var remoteAnnotations = _allAnnotationObjects.Where(i => _allRemoteAnnotationsId.Contains(i.Id)).ToList();
            foreach (var annotationObject in remoteAnnotations)
            {
                await _annotationManager.DeleteAnnotationObjectAsync(annotationObject);
            }

            _allRemoteAnnotationsId.Clear();
            // A single update notification is sent after the whole batch has been deleted.
            _annotationManager.OnAnnotationUpdated(null, AnnotationUpdateMode.Added);
        }

        /// <summary>
        /// Only clients react to joining: they drop their local annotations and then request the
        /// host's state, sending their own connection id.
        /// </summary>
        private async void MultiUserService_SessionJoined(SessionInfo obj)
        {
            if (_multiUserService.Role != MultiUserRole.Client)
                return;
            try
            {
                await _annotationManager.RemoveAllAnnotationsAsync(false);
                _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost),
                    _multiUserService.LocalConnectionId);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

        }

        /// <summary>
        /// When this peer creates a session, every annotation it already has receives a network id
        /// so that joiners can be bound to it.
        /// </summary>
        private void MultiUserService_SessionCreated(SessionInfo obj)
        {
            RequestNetworkId(_allAnnotationObjects);
        }

        /// <summary>
        /// Every peer receives the request, but only the host answers. It first waits until each
        /// annotation has a network id, then sends the serialized annotations together with the id
        /// map to all peers.
        /// </summary>
        private async UniTask RPC_RequestStateFromHost(int issuerId)
        {
            if (_multiUserService.Role != MultiUserRole.Host)
                return;

            var objectsIdToNetMap = await GetObjectToNetworkIdMapAsync(_allAnnotationObjects);
            var data = AnnotationFactory.CreateAnnotationsData(_allAnnotationObjects);
            data.AnnotationToNetworkIdMap = objectsIdToNetMap;

            var serializedData = SerializationUtility.SerializeValue(data);
            _multiUserService.RemoteMethod(this, nameof(RPC_SendCurrentStateToClient), serializedData,
                _multiUserService.LocalConnectionId);
        }

        private void RPC_SendCurrentStateToClient(byte[] serializedData, int issuerId)
        {
            // The host's reply goes to every peer. For example, when a second client joins, the
            // first client already has the flag set and ignores the repeated snapshot.
            if (_multiUserService.Role != MultiUserRole.Client || _isOnConnectedDataReceived)
                return;

            ReceiveAnnotationObjects(serializedData, issuerId);
            _isOnConnectedDataReceived = true;
        }

        #endregion

        #region Sending Annotations

        /// <summary>
        /// Requests network ids for the new objects, waits until all of them resolve, then
        /// broadcasts the serialized data with its id map to ReceiveAnnotationObjects on the other
        /// peers.
        /// </summary>
        public async void RPC_SendAnnotationObjects(List<BaseDrawObject> annotationObjects)
        {
            if (!IsCanSendRPC())
                return;
            RequestNetworkId(annotationObjects);
            var objectsIdToNetMap = await GetObjectToNetworkIdMapAsync(annotationObjects);
            var data = AnnotationFactory.CreateAnnotationsData(annotationObjects);
            data.AnnotationToNetworkIdMap = objectsIdToNetMap;
            var serializedData = SerializationUtility.SerializeValue(data);
            _multiUserService.RemoteMethod(this, nameof(ReceiveAnnotationObjects), serializedData,
                _multiUserService.LocalConnectionId);
        }

        /// <summary>
        /// Waits for each object in turn until the service can resolve its network id; there is no
        /// timeout, so the await lasts until the id appears. Duplicate annotation ids make
        /// Dictionary.Add throw.
        /// </summary>
        private async UniTask<Dictionary<string, uint>> GetObjectToNetworkIdMapAsync(
            List<BaseDrawObject> annotationObjects)
        {
            var objectToNetworkIdMap = new Dictionary<string, uint>();
            foreach (var annotationObject in annotationObjects)
            {
                await UniTask.WaitUntil(() =>
                    _multiUserService.TryGetIdByReference(annotationObject.gameObject, out _));
                var id = annotationObject.Id;
                // Looks the id up a second time because the wait predicate discards the value it
                // finds.
                _multiUserService.TryGetIdByReference(annotationObject.gameObject, out var netId);
                objectToNetworkIdMap.Add(id, netId);
            }

            return objectToNetworkIdMap;
        }

        private void RequestNetworkId(List<BaseDrawObject> annotations)
        {
            // The hash of each annotation's id string is passed as its key; both lists follow the
            // order of the input list, so they pair up by index.
            var annotationHashes = annotations.Select(i => (i.Id.GetHashCode())).ToList();
            var annotationGameObjects = annotations.Select(i => i.gameObject).ToList();
            _hierarchySynchronizationMediator.AssignToolsObjectNetworkIds(annotationGameObjects, annotationHashes);
        }

        /// <summary>
        /// The annotations must be created before BindObjectToNetworkId runs, because binding
        /// searches the manager's list for the newly created objects by id.
        /// </summary>
        private void ReceiveAnnotationObjects(byte[] serializedData, int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;

            var annotationsData = SerializationUtility.DeserializeValue<AnnotationsData>(serializedData);
            var allAnnotationsIds = annotationsData.GetAllAnnotationsIds();
            // Ids are recorded before creation so that these annotations count as remote when the
            // session ends.
            _allRemoteAnnotationsId.AddRange(allAnnotationsIds);

            _annotationManager.CreateAnnotations(annotationsData, true);

            var annotationIdToNetworkId = annotationsData.AnnotationToNetworkIdMap;
            BindObjectToNetworkId(annotationIdToNetworkId);
        }

        private void BindObjectToNetworkId(Dictionary<string, uint> objectIdToNetworkIdMap)
        {
            var networkIds = objectIdToNetworkIdMap.Values.ToList();
            // Only annotations whose ids appear in the received map are bound; the game objects
            // and network ids are passed as two lists to RegisterNewNetworkIds.
            var gameObjects = _allAnnotationObjects.Where(i => objectIdToNetworkIdMap.Keys.Contains(i.Id))
                .Select(j => j.gameObject).ToList();
            _multiUserService.RegisterNewNetworkIds(gameObjects, networkIds);
        }

        /// <summary>
        /// Starts local streaming through Update and tells peers which object this issuer is
        /// moving, so their SyncTransform calls know which object to target.
        /// </summary>
        public void StartManipulation(BaseDrawObject annotationObject)
        {
            if(!IsCanSendRPC())
                return;
            _currentManipulatingObject = annotationObject;
            var id = annotationObject.Id;
            _multiUserService.RemoteMethod(this, nameof(AssignManipulatingObject), id,
                _multiUserService.LocalConnectionId);
        }

        private void AssignManipulatingObject(string id, int issuerId)
        {
            if (IsSameRPCSender(issuerId))
                return;

            // If no annotation has the given id, FirstOrDefault stores null, and SyncTransform
            // then ignores this issuer.
            _remoteManipulatingObjects[issuerId] = _allAnnotationObjects.FirstOrDefault(i => i.Id == id);
        }

        private void Update()
        {
            if (_currentManipulatingObject != null)
            {
                var t = _currentManipulatingObject.transform;
                // The transform is packed as position, rotation as Euler angles, and scale; a
                // 90-degree turn about Y is sent as (0, 90, 0) and rebuilt with Quaternion.Euler
                // on the receiver.
                var transformData = new Vector3[3]
                {
                    t.localPosition,
                    t.localRotation.eulerAngles,
                    t.localScale
                };

                _multiUserService.RemoteMethod(this, nameof(SyncTransform), transformData,
                    _multiUserService.LocalConnectionId);
            }
        }

        public void EndManipulation(BaseDrawObject annotationObject)
        {
            if (!IsCanSendRPC())
                return;
            // Clearing the object stops the per-frame broadcast in Update; the manager is then
            // told that annotations were updated.
            _currentManipulatingObject = null;
            _annotationManager.OnAnnotationUpdated(null, AnnotationUpdateMode.Update);
        }

        private void SyncTransform(Vector3[] transformData, int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;
            // Ignores transforms from a peer that has no assigned object, or whose assigned id did
            // not match any annotation.
            if (!_remoteManipulatingObjects.TryGetValue(originalIssuerId, out var remoteObject) || remoteObject == null)
                return;

            TransformInfo transformInfo = new()
            {
                LocalPosition = transformData[0],
                LocalRotation = Quaternion.Euler(transformData[1]),
                LocalScale = transformData[2]
            };

            _annotationManager.SyncRemoteMovement(remoteObject.Id, transformInfo);
        }

        /// <summary>
        /// Sends every annotation's local transform in one snapshot keyed by id. Unlike the
        /// per-frame path, rotation is sent here as a quaternion.
        /// </summary>
        public void RPC_SyncAnnotationsOnRealign()
        {
            if (!IsCanSendRPC())
                return;
            Dictionary<string, TransformInfo> idTransformPair = new();
            foreach (var annotationObject in _allAnnotationObjects)
            {
                var localTransform = annotationObject.transform;
                var transformInfo = new TransformInfo
                {
                    LocalPosition = localTransform.localPosition,
                    LocalRotation = localTransform.localRotation,
                    LocalScale = localTransform.localScale
                };
                // The indexer is used so that a repeated id overwrites the earlier entry instead
                // of throwing.
                idTransformPair[annotationObject.Id] = transformInfo;
            }

            var serializedData = SerializationUtility.SerializeValue(idTransformPair);

            _multiUserService.RemoteMethod(this, nameof(SyncTransformOnRealign), serializedData,
                _multiUserService.LocalConnectionId);
        }

        private void SyncTransformOnRealign(byte[] serializedData, int issuerId)
        {
            if (IsSameRPCSender(issuerId))
                return;

            var idTransformPair = SerializationUtility.DeserializeValue<Dictionary<string, TransformInfo>>(
                serializedData);
            _annotationManager.SyncTransformOnRemoteRealign(idTransformPair);
        }

        #endregion

        #region Textbar Sync

        public void RPC_TextbarValueChanged(TextbarNotationObject textbarNotationObject)
        {
            if (!IsCanSendRPC())
                return;
            // Remembered so that RPC_TextbarEndEdit can later send the matching id.
            _textbarNotationObject = textbarNotationObject;
            var id = textbarNotationObject.Id;
            var text = textbarNotationObject.InputfieldText;
            // Sent as a two-element array, id first and then text; SyncTextbarValueChanged reads
            // it back in the same order.
            var savedText = new[] {id, text};
            var serializedData = SerializationUtility.SerializeValue(savedText);
            _multiUserService.RemoteMethod(this, nameof(SyncTextbarValueChanged), serializedData,
                _multiUserService.LocalConnectionId);
        }
        
        public void RPC_TextbarEndEdit()
        {
            if(!IsCanSendRPC())
                return;
            // End-edit does nothing unless a value change was sent since the last end-edit.
            if (_textbarNotationObject == null)
                return;
            var id = _textbarNotationObject.Id;

            _multiUserService.RemoteMethod(this, nameof(SyncTextbarEndEdit), id, _multiUserService.LocalConnectionId);
            _textbarNotationObject = null;
        }

        private void SyncTextbarValueChanged(byte[] serializedData, int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;
            var savedText = SerializationUtility.DeserializeValue<string[]>(serializedData);
            string id = savedText[0];
            string text = savedText[1];
            _annotationManager.SyncRemoteTextbarValueChanged(id, text);
        }

        private void SyncTextbarEndEdit(string id, int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;
            _annotationManager.SyncRemoteTextbarEndEdit(id);
        }

        #endregion

        #region Remove Annotations

        /// <summary>
        /// Peers are told to delete the object first; after that, the local network reference is
        /// removed and its network id released, but only if the object has one.
        /// </summary>
        public void RPC_SyncObjectDeletion(BaseDrawObject annotationObject)
        {
            if (!IsCanSendRPC())
                return;

            var id = annotationObject.Id;
            var issuerId = _multiUserService.LocalConnectionId;
            _multiUserService.RemoteMethod(this, nameof(SyncObjectDeletionAsync), id, issuerId);
            if (_multiUserService.TryGetIdByReference(annotationObject.gameObject, out var networkId))
            {
                _multiUserService.NetworkReferenceRegistry.RemoveGameObject(annotationObject.gameObject);
                _multiUserService.ReleaseNetworkIds(new[] {networkId});
            }
        }

        private async Task SyncObjectDeletionAsync(string annotationId, int issuerId)
        {
            if (IsSameRPCSender(issuerId))
                return;

            var annotationObject = _allAnnotationObjects.FirstOrDefault(i => i.Id == annotationId);
            // Ids that are no longer present, for example because the object was already deleted,
            // are ignored.
            if (annotationObject == null)
                return;
            await _annotationManager.DeleteAnnotationObjectAsync(annotationObject);
        }

        /// <summary>
        /// Asks the other peers to clear all of their annotations; the issuer's own annotations are
        /// not touched here.
        /// </summary>
        public void RPC_RemoveAllAnnotations()
        {
            if (!IsCanSendRPC())
                return;

            _multiUserService.RemoteMethod(this, nameof(RemoveAllAnnotationsAsync),
                _multiUserService.LocalConnectionId);
        }

        private async UniTask RemoveAllAnnotationsAsync(int issuerId)
        {
            if (IsSameRPCSender(issuerId))
                return;
            await _annotationManager.RemoveAllAnnotationsAsync(false);
        }

        #endregion
    }
}
