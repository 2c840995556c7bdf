/*
 * Synchronises this object's local pose for each alignment space through a server-written list
 * that maps an alignment space hash to an origin pose. The owning client sends its local pose to
 * the server every frame. The server stores that pose only when it has moved past the position or
 * angle threshold, and other clients apply the stored pose to their own transform. Hash 0 is
 * registered by the server at spawn and always holds the default pose.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms
{
    [AbsLog]
    public partial class AlignmentSpaceOrigin : NetworkBehaviour
    {
        /// <summary>
        /// Distance in scene units and angle in degrees below which an owner's update is ignored.
        /// </summary>
        [SerializeField] float positionThreshold = 0.01f;
        [SerializeField] float rotAngleThreshold = 0.01f;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AlignmentSpaceOrigin>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AlignmentSpaceOrigin>);
            }
        }

        private NetworkBatchedList<uint, NetAlignmentSpaceOrigin> _originDictionary;
        private uint _alignmentSpaceHash;

        private void Awake()
        {
            _originDictionary = new NetworkBatchedList<uint, NetAlignmentSpaceOrigin>(null, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        }

        private void Update()
        {
            // A dedicated server has no local pose to send, while a host still runs the client
            // path.
            if (IsServer && !IsHost) return;

            if (IsOwner) UpdateAlignmentSpaceOffset();
        }

        public override void OnNetworkSpawn()
        {
            if (IsServer) RegisterAlignmentSpace(0, NetAlignmentSpaceOrigin.Identity);

            // A dedicated server does not follow alignment changes.
            if (!IsClient) return;

            _originDictionary.OnListChanged += OnOriginDictionaryChanged;
            AlignmentAdjustmentManager.Instance.OnAlignmentSpaceDataUpdated += OnAlignmentSpaceDataUpdated;
            OnAlignmentSpaceDataUpdated();
        }

        private void OnAlignmentSpaceDataUpdated()
        {
            _alignmentSpaceHash = AlignmentAdjustmentManager.Instance.AlignmentSpaceHash;
            var local = AlignmentAdjustmentManager.Instance.alignmentSpaceOrigin;

            // Covers the case where the server holds a zero position for this space but the local
            // origin is nonzero, e.g. stored (0,0,0) and local (1,0,2). The local pose is then
            // sent to the server and applied here.
            if (_alignmentSpaceHash != 0 && _originDictionary.Contains(_alignmentSpaceHash) && local.position.magnitude != 0)
            {
                var netVal = _originDictionary[_originDictionary.IndexOf(_alignmentSpaceHash)];
                if (netVal.position.magnitude == 0)
                {
                    UpdateAlignmentSpaceOffset(local);
                    LoadAlignmentSpace(AlignmentAdjustmentManager.Instance.alignmentSpaceOrigin);
                    return;
                }
            }

            // Otherwise an existing entry wins and is applied locally, and an unknown hash is
            // registered with the local origin.
            if (_originDictionary.Contains(_alignmentSpaceHash))
            {
                LoadAlignmentSpace(_originDictionary[_originDictionary.IndexOf(_alignmentSpaceHash)]);
                return;
            }

            RegisterAlignmentSpace(_alignmentSpaceHash, AlignmentAdjustmentManager.Instance.alignmentSpaceOrigin);
        }

        private void LoadAlignmentSpace(NetAlignmentSpaceOrigin offset)
        {
            // The owner is the source of the pose, so the list never overwrites it.
            if (IsOwner) return;

            Vector3 pos = offset.position;
            Quaternion rot = offset.rotation;

            transform.SetLocalPositionAndRotation(pos, rot);
        }

        void RegisterAlignmentSpace(uint alignmentSpaceId, NetAlignmentSpaceOrigin offset)
        {
            RegisterAlignmentSpaceServerRpc(alignmentSpaceId, offset);
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        void RegisterAlignmentSpaceServerRpc(uint alignmentSpaceId, NetAlignmentSpaceOrigin offset)
        {
            // The first registration of a hash wins, and later ones are ignored.
            if (_originDictionary.Contains(alignmentSpaceId)) return;

            // Entry 0 is forced to the default pose whatever the caller sent.
            if (alignmentSpaceId == 0) offset = default;
            _originDictionary.Add(alignmentSpaceId, offset);
        }

        public void UpdateAlignmentSpaceOffset()
        {
            var transformOffset = new NetAlignmentSpaceOrigin(transform.localPosition, transform.localRotation);
            // Re-reads the hash so the pose is filed under the space the manager currently
            // reports.
            _alignmentSpaceHash = AlignmentAdjustmentManager.Instance.AlignmentSpaceHash;
            UpdateAlignmentSpaceOffset(transformOffset);
        }

        private void UpdateAlignmentSpaceOffset(NetAlignmentSpaceOrigin offset)
        {
            UpdateAlignmentSpaceOffsetServerRpc(_alignmentSpaceHash, offset);
        }

        [Rpc(SendTo.Server, DeferLocal = true, RequireOwnership = false)]
        void UpdateAlignmentSpaceOffsetServerRpc(uint alignmentSpaceHash, NetAlignmentSpaceOrigin offset)
        {
            if (!_originDictionary.Contains(alignmentSpaceHash))
            {
                // An unknown hash is added as sent, except 0, which gets the default pose.
                if (alignmentSpaceHash == 0) offset = default;
                _originDictionary.Add(alignmentSpaceHash, offset);
                return;
            }

            // Entry 0 is never moved.
            if (alignmentSpaceHash == 0) return;
            var storedOffset = _originDictionary[_originDictionary.IndexOf(alignmentSpaceHash)];
            // The update is skipped only when both differences are under their thresholds. With
            // 0.01 each, a shift of 0.005 units at 0.005 degrees is dropped, while a shift of 0.02
            // units is stored.
            if (Vector3.Distance(storedOffset.position, offset.position) < positionThreshold &&
                Quaternion.Angle(storedOffset.rotation, offset.rotation) < rotAngleThreshold) return;

            _originDictionary[_originDictionary.IndexOf(alignmentSpaceHash)] = offset;
            Logger.Trace(this, $"Client moved AlignmentSpace {alignmentSpaceHash} to {offset}");
        }
    }
}
