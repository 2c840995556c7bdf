/*
 * Mirrors the registry of reserved network ids into Photon room custom properties, under the key
 * Index.ToString(), so that a client that becomes master can take over the reservations. After
 * each change the base class handles (user removal, local or received id release, received id
 * updates), the per-user reservation map is serialized and written to the room. Removals and
 * received updates are written only by the master client. When the local client becomes master,
 * the stored bytes are read back and replace the in-memory registry.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

namespace CalriNia.Services.MultiUser.Photon.Core
{
    public class CloudReferenceRegistrySyncSubService : LocalReferenceRegistrySyncSubService, IInRoomCallbacks
    {
        public CloudReferenceRegistrySyncSubService(MultiUserService service) : base(service)
        {
        }

        /// <summary>
        /// Registering as a Photon callback target is what lets OnMasterClientSwitched fire. Stop
        /// removes the registration again.
        /// </summary>
        protected override void Start()
        {
            PhotonNetwork.AddCallbackTarget(this);
            base.Start();
        }

        protected override void Stop()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            base.Stop();
        }

        public override void RemoveUser(int userId)
        {
            base.RemoveUser(userId);

            if (PhotonNetwork.IsMasterClient)
            {
                StoreReservedIdsInRoomProperties();
            }
        }

        protected override void ReleaseLocalIds(IReadOnlyList<uint> ids)
        {
            base.ReleaseLocalIds(ids);

            // Written after every local release whatever the master status, unlike RemoveUser and
            // UpdateReceivedNetworkIds.
            StoreReservedIdsInRoomProperties();
        }

        protected override void UpdateReceivedNetworkIds(int senderId, int requestId, uint[] ids, bool isSelf)
        {
            base.UpdateReceivedNetworkIds(senderId, requestId, ids, isSelf);

            //the client updates his reserved id's to the room properties
            if (PhotonNetwork.IsMasterClient)
            {
                StoreReservedIdsInRoomProperties();
            }
        }

        protected override void ReleaseIds(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            base.ReleaseIds(serializationProvider, command);
            // Also runs for every release command received, on any client.
            StoreReservedIdsInRoomProperties();
        }

        public void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        /// <summary>
        /// We can not use this method beacuse we need a specific order before execuring it.
        /// Right now the class that loads the room properties always has to be upper in the execution order
        /// </summary>
        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }

        /// <summary>
        /// Clients that did not become master ignore the switch. The load also waits on
        /// IsConnectedAndReady, because it reads PhotonNetwork.CurrentRoom.
        /// </summary>
        public void OnMasterClientSwitched(Player newMasterClient)
        {
            if (!newMasterClient.IsLocal)
            {
                return;
            }

            Service.DebugLog("Oh dang I am the new MasterClient, jo :D");
            if (PhotonNetwork.IsConnectedAndReady)
            {
                LoadReservedIdsFromRoomProperties();
            }
        }

        private void LoadReservedIdsFromRoomProperties()
        {
            lock (Lock)
            {
                // When the room has no entry for this key yet, the current in-memory registry is
                // written instead, so a later master finds a value.
                if (!PhotonNetwork.CurrentRoom.CustomProperties.TryGetValue(Index.ToString(), out var data))
                {
                    Service.DebugLog("No room properties yet ... creating them now");
                    StoreReservedIdsInRoomProperties();
                    return;
                }

                var serializer = SerializationProvider;
                if (serializer == null)
                {
                    return;
                }

                if (data == null)
                {
                    Service.DebugLog($"We received null! Well done, really helpful, Photon!");
                    return;
                }

                // Only a non-empty byte array is decoded; any other value or an empty array leaves
                // the registry as it is. Both ReservedNetworkIdentities and
                // ReservedNetworkIdentitiesByUser are replaced from the decoded
                // ReservedNetworkIdArgs.
                if (data is byte[] serializedIds && serializedIds.Length > 0)
                {
                    var bytes = new System.ArraySegment<byte>(serializedIds);
                    var active = serializer.ReadSynchronizable<ReservedNetworkIdArgs>(ref bytes);

                    lock (Lock)
                    {
                        ReservedNetworkIdentities = active.ReservedNetworkIdentities;
                        ReservedNetworkIdentitiesByUser = active.ReservedNetworkIdentitiesByUser;
                    }
                }
            }
        }

        /// <summary>
        /// If SerializationProvider is missing, nothing is stored. Otherwise only
        /// ReservedNetworkIdentitiesByUser is serialized, under the lock, so the bytes reflect one
        /// state. It is sent as a single-entry Hashtable, which SetCustomProperties merges into the
        /// room, replacing the earlier value for the key.
        /// </summary>
        private void StoreReservedIdsInRoomProperties()
        {
            var serializer = SerializationProvider;
            if (serializer == null)
            {
                return;
            }

            lock (Lock)
            {
                var data = new ReservedNetworkIdArgs(ReservedNetworkIdentitiesByUser);
                var serializedIds = serializer.ToBytes(data);
                var networkIdHashtable = new Hashtable { { Index.ToString(), serializedIds } };
                PhotonNetwork.CurrentRoom.SetCustomProperties(networkIdHashtable);
            }
        }
    }
}
