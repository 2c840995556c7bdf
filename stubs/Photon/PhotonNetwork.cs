// Stand-in for Photon.Pun.PhotonNetwork (Photon PUN): the Photon cloud cannot be reached here, so connecting reports
// DisconnectCause.DnsExceptionOnConnect to the registered callbacks, and no room or lobby is ever entered.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun
{
    public static partial class PhotonNetwork
    {
        private static readonly List<object> CallbackTargets = new List<object>();
        private static readonly Queue<Action> PendingCallbacks = new Queue<Action>();
        private static readonly object Gate = new object();
        private static bool _connecting;

        public static Player LocalPlayer { get; } = new Player(string.Empty, -1, true);

        public static string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public static Room CurrentRoom { get; private set; }

        public static bool IsConnected => false;

        public static bool IsConnectedAndReady => false;

        public static bool InRoom => CurrentRoom != null;

        public static bool InLobby => false;

        public static bool IsMasterClient => InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;

        /// <summary>
        /// Only a flag in this stub: setting it to true neither connects nor raises callbacks, and
        /// IsConnected stays false, unlike PUN, where offline mode counts as connected and reports
        /// OnConnectedToMaster.
        /// </summary>
        public static bool OfflineMode { get; set; }

        public static Player[] PlayerList => CurrentRoom == null ? Array.Empty<Player>() : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();

        public static Player[] PlayerListOthers => PlayerList.Where(p => !p.IsLocal).ToArray();

        public static void AddCallbackTarget(object target)
        {
            lock (Gate)
                if (target != null && !CallbackTargets.Contains(target))
                    CallbackTargets.Add(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            lock (Gate)
                CallbackTargets.Remove(target);
        }

        /// <summary>
        /// Starts connecting to the Photon cloud. The cloud is out of reach, so the attempt fails:
        /// on the next dispatch every IConnectionCallbacks target gets OnDisconnected(DnsExceptionOnConnect).
        /// </summary>
        public static bool ConnectUsingSettings(AppSettings appSettings, bool startInOfflineMode = false)
        {
            // startInOfflineMode is ignored here; in PUN, passing true switches to offline mode
            // and returns true without contacting a server.
            if (appSettings == null)
                return false;
            lock (Gate)
            {
                if (_connecting)
                    return false;
                _connecting = true;
            }
            Enqueue(() =>
            {
                lock (Gate)
                    _connecting = false;
                ForEach<IConnectionCallbacks>(c => c.OnDisconnected(DisconnectCause.DnsExceptionOnConnect));
            });
            PhotonHandler.EnsureRunning();
            return true;
        }

        public static void Disconnect()
        {
        }

        public static bool JoinLobby(TypedLobby typedLobby = null) => false;

        public static bool LeaveLobby() => false;

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null) => false;

        public static bool JoinRoom(string roomName, string[] expectedUsers = null) => false;

        public static bool LeaveRoom(bool becomeInactive = true) => false;

        public static bool CloseConnection(Player kickPlayer) => false;

        /// <summary>Events go to the room; outside a room nothing is sent.</summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions) => InRoom;

        internal static void RaiseRoomPropertiesUpdate(Hashtable changed) =>
            Enqueue(() => ForEach<IInRoomCallbacks>(c => c.OnRoomPropertiesUpdate(changed)));

        private static void Enqueue(Action action)
        {
            lock (Gate)
                PendingCallbacks.Enqueue(action);
        }

        private static void ForEach<T>(Action<T> call)
        {
            List<T> targets;
            lock (Gate)
                targets = CallbackTargets.OfType<T>().ToList();
            foreach (var target in targets)
                call(target);
        }

        /// <summary>Runs the callbacks that are due; PhotonHandler calls this once per frame on the main thread.</summary>
        internal static void DispatchPendingCallbacks()
        {
            while (true)
            {
                Action next;
                lock (Gate)
                {
                    if (PendingCallbacks.Count == 0)
                        return;
                    next = PendingCallbacks.Dequeue();
                }
                next();
            }
        }
    }
}
