/*
 * Runs a Photon cloud session. Start creates a transmission module and, once it reports started,
 * registers for Photon callbacks and connects; the send methods pass through to that module.
 * Creating or joining a session sets the lobby name and joins that lobby, and the room-list update
 * that follows either creates a room of the same name or joins it, depending on _isJoining.
 * OnJoinedRoom records the local actor number and the current session, and the master client also
 * publishes its id as a room property. A host closes a session by closing the room, disconnecting
 * the others, waiting until each has left and then leaving; leaving a room also leaves the lobby
 * and waits for the role to become NotInSession before reporting the disconnect.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;


namespace CalriNia.Services.MultiUser.Photon.Core
{
    public class CloudSessionHandler : CalriNia.Services.MultiUser.SubServices.SessionHandler.BaseSessionHandler, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, ILobbyCallbacks, IErrorInfoCallback
    {
        /// <summary>
        /// Created in Start and set to null in Stop; the send methods forward to it directly.
        /// </summary>
        private PhotonTransmissionModule _transmissionModule;
        /// <summary>
        /// Session id, used both as the lobby name and as the name of the room created or joined in
        /// that lobby.
        /// </summary>
        private string _lobbyName;
        /// <summary>
        /// Set by RequestJoinSession so that OnRoomListUpdate joins a room instead of creating one;
        /// cleared once JoinRoom has decided, and in Stop.
        /// </summary>
        private bool _isJoining;
        /// <summary>
        /// Players the host disconnected in CloseSession; OnPlayerLeftRoom removes each as it
        /// leaves, and CloseSession waits until the set is empty.
        /// </summary>
        private readonly HashSet<Player> _playersToLeave = new HashSet<Player>();

        public CloudSessionHandler(MultiUserService service) : base(service) { }

        protected override void Start()
        {
            // After a DNS failure (see OnDisconnected) the handler reports started at once, with
            // no transmission module and no connect attempt.
            if (MultiUserModel.IsPhotonConnectionLost)
            {
                OnStarted(this);
                return;
            }

            _transmissionModule = new PhotonTransmissionModule(Service);
            // The handler is subscribed before Start is called, so the event is caught even if the
            // module raises it during Start.
            _transmissionModule.Started += TransmissionModule_Started;
            _transmissionModule.Start();
        }

        private void TransmissionModule_Started(MultiUserBaseModule transModule)
        {
            // The handler is removed so it runs only once per module.
            _transmissionModule.Started -= TransmissionModule_Started;
            Service.UpdateConnectionState(ConnectionState.CloudConnecting);
            // Registering before connecting lets OnConnected and OnConnectedToMaster reach this
            // object.
            PhotonNetwork.AddCallbackTarget(this);
            var serverSettings = Service.ServiceConfigurationProfile.MultiUserCloudConfig.ServerSettings;
            // An existing connection is kept; only a disconnected client connects with the
            // configured app settings.
            if (!PhotonNetwork.IsConnected)
            {
                PhotonNetwork.ConnectUsingSettings(serverSettings.AppSettings);
            }
            CalnoDex.DebugLog("Photon Connecting ...", this);
            _playersToLeave.Clear();
            OnStarted(this);
        }

        public override void SendReliable(ReliableOutCommand command)
        {
            _transmissionModule.SendReliable(command);
        }

        public override void SendUnreliableCommand(BaseOutCommand command)
        {
            _transmissionModule.SendUnreliableCommand(command);
        }

        public override void SendRemainingUnreliableBuffers()
        {
            _transmissionModule.SendRemainingUnreliableBuffers();
        }

        protected override void Stop()
        {
            _isJoining = false;
            PhotonNetwork.RemoveCallbackTarget(this);
            // Disconnected is only reported when the state is different, so the service gets no
            // repeated update.
            if (Service.ConnectionState != ConnectionState.Disconnected)
            {
                Service.UpdateConnectionState(ConnectionState.Disconnected);
            }
            if (PhotonNetwork.IsConnected)
            {
                CalnoDex.DebugLog("Photon Disconnecting ...", this);
            }
            // Disconnect is called even when not connected; only the log depends on IsConnected.
            PhotonNetwork.Disconnect();
            _playersToLeave.Clear();

            // The module is null when Start took the connection-lost path.
            _transmissionModule?.Stop();
            _transmissionModule = null;
        }

        /// <summary>
        /// Only the lobby is joined here. The room is created later in OnRoomListUpdate, and
        /// CreateSession does not set _isJoining.
        /// </summary>
        public override void CreateSession()
        {
            Service.UserRegistry.Clear();
            _lobbyName = CreateSessionId();
            JoinLobby();
        }

        public override void RequestJoinSession(SessionInfo sessionInfo)
        {
            if (PhotonNetwork.InRoom)
            {
                CalnoDex.DebugLogWarning("Already in a room.", this);
                return;
            }

            // The session's UniqueId becomes the lobby name; the room itself is joined in
            // OnRoomListUpdate.
            _lobbyName = sessionInfo.UniqueId;
            _isJoining = true;
            JoinLobby();
        }

        private void JoinLobby()
        {
            // When already in a lobby the request is dropped with a warning, but _lobbyName keeps
            // the value set by the caller.
            if (PhotonNetwork.InLobby)
            {
                CalnoDex.DebugLogWarning("Photon: Already in a lobby.", this);
                return;
            }
            CalnoDex.DebugLog($"Photon: Joining Lobby \"{_lobbyName}\" ...", this);
            PhotonNetwork.JoinLobby(new TypedLobby(_lobbyName, LobbyType.Default));
        }

        #region IConnectionCallbacks implementation

        public void OnConnected()
        {
            CalnoDex.DebugLog("Photon: Connected.", this);
            // Clears the flag that a DNS failure sets, so the next Start connects normally again.
            if(MultiUserModel.IsPhotonConnectionLost)
            {
                MultiUserModel.IsPhotonConnectionLost = false;
            }
        }

        public void OnRegionListReceived(RegionHandler regionHandler) { }

        public void OnDisconnected(DisconnectCause cause)
        {
            CalnoDex.DebugLog($"Photon: Disconnected due to {cause}!", this);

            // On a DNS failure the connection is marked lost before the mode restarts, so the
            // following Start skips connecting. Any other cause restarts the mode without setting
            // the flag.
            if (cause == DisconnectCause.DnsExceptionOnConnect)
            {
                CalnoDex.DebugLogError("Photon: Failed to connect to photon server.", this);
                MultiUserModel.IsPhotonConnectionLost = true;
                Service.RestartCurrentMode();
                return;
            }
            CalnoDex.DebugLog($"disconnected by photon. {cause}.", this);
            Service.RestartCurrentMode();
        }

        public override void UpdateDisconnectedFromSession()
        {
            Service.OnDisconnectedFromSession();
        }

        public void OnConnectedToMaster()
        {
            CalnoDex.DebugLog("Photon: Connected to Photon Server", this);
            Service.UpdateConnectionState(ConnectionState.CloudConnected);
        }

        public void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }

        public void OnCustomAuthenticationFailed(string debugMessage) { }

        #endregion

        #region IMatchmakingCallbacks

        public void OnJoinedLobby()
        {
            CalnoDex.DebugLog("Photon: Joined Lobby!", this);
        }

        /// <summary>
        /// Async void: the caller returns at the first await, and the room is left only after every
        /// disconnected player has gone.
        /// </summary>
        public override async void CloseSession()
        {
            if (Service.Role != MultiUserRole.Host)
            {
                CalnoDex.DebugLogWarning(Role + " Only Host (Master Client) can close the session. Clients can only leave a session.", this);
                return;
            }

            MultiUserModel.IsClosingSession = true;

            // Closing and hiding the room keeps new players out while the others are being
            // disconnected.
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.IsVisible = false;
            _playersToLeave.Clear();
            // The set is filled before any CloseConnection call, so a leave event that comes early
            // still finds its player to remove.
            var otherPlayers = PhotonNetwork.PlayerListOthers.ToList();
            otherPlayers.ForEach(player =>
            {
                _playersToLeave.Add(player);
            });

            otherPlayers.ForEach(player =>
            {
                PhotonNetwork.CloseConnection(player);
            });

            // Goes on only once OnPlayerLeftRoom has removed every disconnected player; with no
            // other players the set is already empty.
            await UniTask.WaitUntil(() => _playersToLeave.Count == 0);
            LeaveSession();
        }

        public override void LeaveSession()
        {
            CalnoDex.DebugLog(Role + " Photon: Leaving Session ...", this);
            // Outside a room this only logs, and no OnLeftRoom follows.
            if (!PhotonNetwork.InRoom)
            {
                CalnoDex.DebugLogWarning(Role + " Photon: Left Room.", this);
                return;
            }
            CalnoDex.DebugLog(Role + " Photon: Leaving Room ...", this);
            PhotonNetwork.LeaveRoom();
        }

        public void OnLeftLobby()
        {
            CalnoDex.DebugLog(Role + " Photon: On Left lobby!", this);
            Service.UpdateConnectionState(ConnectionState.CloudConnecting);
        }

        public async void OnLeftRoom()
        {
            CalnoDex.DebugLog(Role + " Photon: On Left room!", this);

            CalnoDex.DebugLog(Role + " Photon: Leaving Lobby", this);
            // Leaving a room always leaves the lobby too, so a later create or join starts with a
            // fresh JoinLobby.
            PhotonNetwork.LeaveLobby();

            // This class never sets the role. The wait ends when the service reports NotInSession,
            // and only then is the disconnect passed on.
            await UniTask.WaitUntil(() => Service.Role == MultiUserRole.NotInSession);

            CalnoDex.DebugLog($"Photon: Out of session. Role: {Role}. Updating UI...", this);
            UpdateDisconnectedFromSession();
        }

        public void OnPlayerLeftRoom(Player otherPlayer)
        {
            CalnoDex.DebugLog($"{Role} Photon: Other Player {otherPlayer.NickName} left room!", this);
            // Removing the player lets CloseSession's wait finish; every leaving player is
            // reported to the service by actor number, whether or not it was in the set.
            if (_playersToLeave.Contains(otherPlayer))
            {
                _playersToLeave.Remove(otherPlayer);
            }
            Service.UpdateClientDisconnectedFromHost(otherPlayer.ActorNumber);
        }

        public void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            CalnoDex.DebugLog("Photon: Room list updated", this);
            // Room lists arrive after a lobby is joined, and _isJoining chooses between joining
            // and creating.
            if (_isJoining)
            {
                JoinRoom(roomList);
            }
            else
            {
                CreateNewRoom();
            }
        }

        private void CreateNewRoom()
        {
            CalnoDex.DebugLog("Photon: Creating new room...", this);
            // The room takes the lobby name, so joiners reach it through the same session id.
            var roomOptions = new RoomOptions
            {
                IsVisible = true,
                IsOpen = true,
                BroadcastPropsChangeToAll = true,
                CleanupCacheOnLeave = true
            };
            PhotonNetwork.CreateRoom(_lobbyName, roomOptions, null);
        }

        private void JoinRoom(List<RoomInfo> roomList)
        {
            // Any non-empty list leads to joining the room named _lobbyName; the list entries are
            // not examined. An empty list leaves the lobby and reports InvalidRequest.
            if (roomList.Count > 0)
            {
                _isJoining = false;
                CalnoDex.DebugLog("Photon: Joining Room ...", this);
                PhotonNetwork.JoinRoom(_lobbyName);
                return;
            }
            _isJoining = false;
            PhotonNetwork.LeaveLobby();
            OnJoinSessionFailed(SessionJoinResponseType.InvalidRequest);
        }

        public void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics) { }

        public void OnCreateRoomFailed(short returnCode, string message)
        {
            CalnoDex.DebugLogWarning($"Photon: Failed to create room! {returnCode} - {message}", this);
            OnCreateSessionFailed();
        }

        public void OnJoinRoomFailed(short returnCode, string message)
        {
            CalnoDex.DebugLogWarning($"Photon: Failed to join room! {returnCode} - {message}", this);
            // A join that fails reports Error, while an empty room list reports InvalidRequest.
            OnJoinSessionFailed(SessionJoinResponseType.Error);
        }

        public void OnCreatedRoom() { }

        public void OnJoinedRoom()
        {
            CalnoDex.DebugLog("Photon: Joined room!", this);
            // The Photon actor number serves as the local connection id.
            var localConnectionId = PhotonNetwork.LocalPlayer.ActorNumber;
            var sessionId = PhotonNetwork.CurrentRoom.Name;

            Service.UpdateLocalConnectionId(localConnectionId);
            Service.UpdateConnectionState(ConnectionState.CloudInSession);
            var sessionInfo = new SessionInfo(sessionId);
            CurrentSession = sessionInfo;

            // The master client stores its actor number as a room property under Index.ToString()
            // and reports the session as created. Any other client reports it as joined.
            if (PhotonNetwork.IsMasterClient)
            {
                var prop = new ExitGames.Client.Photon.Hashtable { { Index.ToString(), localConnectionId } };
                PhotonNetwork.CurrentRoom.SetCustomProperties(prop);

                CalnoDex.DebugLog($"Photon: Created room! Tell others to connect via \"{sessionId}\"", this);
                OnSessionCreated();
            }
            else
            {
                Service.OnSessionJoined(sessionInfo);
            }
        }

        public void OnJoinRandomFailed(short returnCode, string message)
        {
            CalnoDex.DebugLogWarning("Photon: Join random failed. Restarting...", this);
            Service.RestartCurrentMode();
        }

        public void OnFriendListUpdate(List<FriendInfo> friendList)
        {

        }
        #endregion

        public void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps) { }

        public void OnMasterClientSwitched(Player newMasterClient)
        {
            CalnoDex.DebugLog($"Master client switched. New Master: {newMasterClient}", this);
            // Only the client that becomes master updates its role; the others ignore the switch.
            if (!newMasterClient.IsLocal)
            {
                return;
            }

            MultiUserModel.UpdateRole();
        }

        public void OnErrorInfo(ErrorInfo errorInfo)
        {
            CalnoDex.DebugLogError($"Photon ERROR: {errorInfo.Info}", this);
        }
    }
}
