/*
 * Shares a drop-to-floor result with other session participants. The final transforms are pushed
 * through the multiuser service. If this instance is the host, it also serialises network ids with
 * the before and after snapshots and invokes RPC_SyncUndoAction remotely. Receivers rebind the
 * snapshots to their own objects by id and log the same undo action through
 * DropToFloorManager.LogUndoAction.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class DropToFloorSynchronisation : BaseCalriNiaGUIMediator
    {
        [Inject]
        private SpaceManagerMediator _spaceManagerMediator;

        private MultiUserService _multiUserService;
        private DropToFloorManager _dropToFloorManager => _spaceManagerMediator.DropToFloorManager;

        /// <summary>
        /// This must run before any sync. Until then the service reference is null and IsCanSendRPC
        /// blocks all sending.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>(showLogs: true);
        }

        private bool IsSameRPCSender(int originalIssuerID)
        {
            return originalIssuerID == _multiUserService.LocalConnectionId;
        }

        private bool IsCanSendRPC()
        {
            return _multiUserService != null && _multiUserService.IsInSession;
        }

        public void SyncMultiuser(List<TransformInfo> before, List<TransformInfo> after)
        {
            if (!IsCanSendRPC())
            {
                return;
            }

            // Only the final transforms are pushed; the before list matters only for the undo
            // entry.
            _multiUserService.SyncTransformsHard(after.Select(i => i.Transform).ToList());

            SyncUndoAction(before, after);
        }

        private void SyncUndoAction(List<TransformInfo> before, List<TransformInfo> after) 
        {
            // Only the host builds and sends the undo entry.
            if (_multiUserService.Role != MultiUserRole.Host)
            {
                return;
            }

            List<uint> ids = new List<uint>();

            // Ids are added in the order of the before list, so position i in ids, before and
            // after refers to the same object on every receiver.
            foreach (var transformInfo in before)
            {
                _multiUserService.TryGetIdByReference(transformInfo.Transform.gameObject, out uint _id);
                ids.Add(_id);
            }

            byte[] value = SerializationUtility.SerializeValue((ids, before, after), DataFormat.Binary);
            // The local connection id travels as issuerId so receivers can recognise the sender.
            _multiUserService.RemoteMethod(this, nameof(RPC_SyncUndoAction), value, _multiUserService.LocalConnectionId);
        }

        private void RPC_SyncUndoAction(byte[] byteData, int issuerId)
        {
            // The call is ignored when it comes from this connection, unless this instance is a
            // client. This keeps the host from logging its own action a second time.
            if (IsSameRPCSender(issuerId) && _multiUserService.Role != MultiUserRole.Client)
            {
                return;
            }

            (List<uint> ids, List<TransformInfo> beforeTransforms, List<TransformInfo> afterTransforms) = SerializationUtility.DeserializeValue<(List<uint> ids, List<TransformInfo> beforeTransforms, List<TransformInfo> afterTransforms)>(byteData, DataFormat.Binary);

            foreach (var id in ids)
            {
                int index = ids.IndexOf(id);

                TransformInfo afterTransform = afterTransforms[index];
                TransformInfo beforeTransform = beforeTransforms[index];

                // Both snapshots at this position are rebound to the local object that owns the
                // id, then stored back into the lists before logging.
                _multiUserService.TryGetReferenceById(id, out GameObject item);

                afterTransform.Transform = item.transform;
                afterTransforms[index] = afterTransform;

                beforeTransform.Transform = item.transform;
                beforeTransforms[index] = beforeTransform;
            }

            // Records the received action in the local undo history.
            _dropToFloorManager.LogUndoAction(beforeTransforms, afterTransforms);
        }
    }
}
