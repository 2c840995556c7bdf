/*
 * Decides whether Netcode admits each incoming client, by installing its callback on the
 * NetworkManager singleton at Start. For every request not from the server's own client id, it
 * runs a user-count check, a password check against the raw connection payload and a solo-mode
 * check, and combines the results. Because &= evaluates each call, all three checks always run,
 * and each one that fails overwrites response.Reason. The solo reason therefore outranks the
 * password reason, which outranks the full-server reason. The response is completed in the same
 * call.
 */
using System;
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Network.ConnectionApproval
{
    [AbsLog]
    public class AbsorberConnectionApproval : SerializedMonoBehaviour
    {
        private const string SoloHostDisconnectReason =
            "Server is running in Solo mode. No connection can be made!";

        private const string PasswordDisconnectReason = "Invalid Password!";
        private const string RoomFullDisconnectReason = "Server is full!";

        /// <summary>
        /// Sent as the player prefab hash when the assigned prefab reports a PrefabIdHash of zero.
        /// </summary>
        private const uint DefaultPrefabHash = 3420207613U;

        /// <summary>
        /// An empty or whitespace value disables the password check; otherwise clients must send
        /// exactly its UTF-8 bytes as their payload.
        /// </summary>
        [SerializeField] private string password = "";

        public string Password
        {
            get => password;
            set => password = value;
        }

        [SerializeField]
        [Tooltip("Prefab must be registered in the network prefab lists")]
        private NetworkObject playerPrefab;

        /// <summary>
        /// Limit handed to MaxUserCheck, starting at 65535.
        /// </summary>
        private ushort _maxUsers = ushort.MaxValue;

        private void Start()
        {
            // Assigning rather than adding replaces any approval callback set earlier on the
            // singleton.
            NetworkManager.Singleton.ConnectionApprovalCallback = ConnectionApprovalCallback;
        }

        private void ConnectionApprovalCallback(NetworkManager.ConnectionApprovalRequest request,
            NetworkManager.ConnectionApprovalResponse response)
        {
            var approved = true;

            // The host's own local client skips every check and is approved.
            if (request.ClientNetworkId != NetworkManager.ServerClientId)
            {
                approved &= MaxUserCheck(_maxUsers, request, response);
                approved &= PasswordCheck(password, request, response);
                approved &= SoloHostCheck(request, response);
            }

            Logger.ZLogDebug(
                $"User {request.ClientNetworkId}'s connection request is {(approved ? "Approved" : "Rejected")}!");
            // playerPrefab must be assigned, since its hash is read for rejected requests too.
            response.PlayerPrefabHash = playerPrefab.PrefabIdHash is 0 ? DefaultPrefabHash : playerPrefab.PrefabIdHash;
            response.Approved = approved;
            response.CreatePlayerObject = approved;
            // Clearing Pending makes the decision final within this callback.
            response.Pending = false;
        }

        private static bool PasswordCheck(in string password, NetworkManager.ConnectionApprovalRequest request,
            NetworkManager.ConnectionApprovalResponse response)
        {
            if (string.IsNullOrWhiteSpace(password))
                return true;

            var approved = false;
            var passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
            // The assignment sets approved from the length test, so a length mismatch, including
            // an empty payload, leaves it false and skips the loop; with password "ab" the payload
            // must be exactly the two bytes 0x61 0x62.
            if (approved = passwordBytes.Length == request.Payload.Length)
                for (var i = 0; i < passwordBytes.Length; i++)
                {
                    approved = passwordBytes[i] == request.Payload[i];
                    if (!approved)
                        break;
                }

            if (approved)
                return approved;

            Logger.ZLogInformation(
                $"User {request.ClientNetworkId} attempted to join with an incorrect password. Connection request will be rejected!");
            response.Reason = PasswordDisconnectReason;
            return approved;
        }

        private static bool SoloHostCheck(NetworkManager.ConnectionApprovalRequest request,
            NetworkManager.ConnectionApprovalResponse response)
        {
            // Whenever ApplicationMode carries the SoloClient flag, every remote client is
            // refused.
            if (!ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.SoloClient))
                return true;
            Logger.ZLogInformation(
                $"User {request.ClientNetworkId} attempted to join the Solo session. Connection request will be rejected!");
            response.Reason = SoloHostDisconnectReason;
            return false;
        }

        private static bool MaxUserCheck(in ushort maxUsers, NetworkManager.ConnectionApprovalRequest request,
            NetworkManager.ConnectionApprovalResponse response)
        {
            // Counts clients already connected, so with maxUsers 4 and 4 connected the request
            // still passes; it is rejected only once 5 are connected.
            if (NetworkManager.Singleton.ConnectedClientsIds.Count <= maxUsers)
                return true;

            Logger.ZLogInformation(
                $"User {request.ClientNetworkId} attempted to join a full server. Connection request will be rejected!");
            response.Reason = RoomFullDisconnectReason;
            return false;
        }

        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration before a scene loads; if a logger already exists from
            // an earlier run, the Lazy is replaced so the next access builds a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new (ZLog.GetLogger<AbsorberConnectionApproval>);
            }
        }
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<AbsorberConnectionApproval>);
    }
}
