/*
 * Adds Photon to the local user sync sub-service. It registers for Photon callbacks while running,
 * copies display-name changes to PhotonNetwork.NickName, and kicks a user by closing the Photon
 * connection of the room player whose actor number equals the user id. Of the callbacks, only
 * OnLeftRoom does anything, and it only logs.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;


namespace CalriNia.Services.MultiUser.Photon.Core
{
    public class CloudUserSyncSubService : LocalUserSyncSubService, IMatchmakingCallbacks, IInRoomCallbacks
    {
        public CloudUserSyncSubService(MultiUserService service) : base(service)
        {
        }

        protected override void Start()
        {
            // Registers before the base starts and unregisters before the base stops.
            PhotonNetwork.AddCallbackTarget(this);
            base.Start();
        }

        protected override void Stop()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            base.Stop();
        }

        public override void ChangeDisplayName(string newName)
        {
            // The Photon nickname is set before the base class handles the new name.
            PhotonNetwork.NickName = newName;

            base.ChangeDisplayName(newName);
        }

        public override void KickUser(User user)
        {
            var userId = user.UserId;
            // UserId is used as the actor-number key of the room's player dictionary; an unknown
            // id only logs a warning.
            if (!PhotonNetwork.CurrentRoom.Players.TryGetValue(userId, out Player player))
            {
                var msg = $"No photon user with id {userId} found!";
                Service.DebugLogWarning(msg);
                return;
            }

            PhotonNetwork.CloseConnection(player);
        }

        public void OnFriendListUpdate(List<FriendInfo> friendList) { }

        public void OnCreatedRoom() { }

        public void OnCreateRoomFailed(short returnCode, string message) { }

        public void OnJoinedRoom() { }

        public void OnJoinRoomFailed(short returnCode, string message) { }

        public void OnJoinRandomFailed(short returnCode, string message) { }

        public void OnLeftRoom()
        {
            Service.DebugLog("[CloudUserSync] Photon: Left room.");
        }

        public void OnPlayerEnteredRoom(Player newPlayer) { }

        public void OnPlayerLeftRoom(Player otherPlayer) { }

        public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps) { }

        public void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
