using System;
using System.Linq;
using System.Threading;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Managers.ViewerState;
using Cysharp.Threading.Tasks;
using Dissonance;
using Dissonance.Integrations.Unity_NFGO;
using UnityEngine;


namespace Plugins.UnityClientPlugins.Dissonance.Integrations.Unity_NFGO
{
    /// <summary>
    /// Toggles a remote player's speaking visuals and, on the local player only, locally mutes
    /// voices by shared alignment room.
    /// </summary>
    public class DissonanceTalkToggle : SerializedNetworkBehaviour
    {
        [SerializeField] private IDissonancePlayer player;
        [SerializeField] private GameObject        speakingVisuals;

        private DissonanceComms       comms;
        private CancellationTokenSource _isSpawnedToken;
    
        private uint                roomHash = 0;

        [SerializeField] bool        verboseDebug;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            speakingVisuals.SetActive(false);

            // Linked to destroyCancellationToken so the Init loops also stop when the object is
            // destroyed without a despawn.
            _isSpawnedToken = CancellationTokenSource.CreateLinkedTokenSource(default, destroyCancellationToken);
            Init(_isSpawnedToken.Token).Forget();
        }

        #region --- Init ---

        private async UniTaskVoid Init(CancellationToken token)
        {
            // We need to wait until there is actually a Dissonance Voice implementation in the scene to co-operate with.
            while (!token.IsCancellationRequested && comms == null)
            {
                // Polled every 10 frames until a DissonanceComms exists or the token is cancelled.
                comms = FindObjectOfType<DissonanceComms>();
            
                await UniTask.DelayFrame(10, cancellationToken: token);
            }
            // comms can still be null here if cancellation ended the loop first.
            if (token.IsCancellationRequested || comms == null)
            {
                return;
            }


            //register for events Dissonance loves to give us!
            comms.OnPlayerStartedSpeaking += OnPlayerStartedSpeaking;
            comms.OnPlayerStoppedSpeaking += OnPlayerStoppedSpeaking;

            // Before continuing, we need to wait for AlignmentSpaceMembershipManager to spawn on the local player before we can
            // do anything with rooms.
            if (!(player is NfgoPlayer nfgoPlayer) || !nfgoPlayer.IsLocalPlayer)
            {
                return;
            }
            while (!token.IsCancellationRequested && AlignmentSpaceMembershipManager.Instance == null)
            {
                await UniTask.NextFrame(token);
            }
            if (token.IsCancellationRequested)
            {
                return;
            }

            if (verboseDebug)
            {
                Debug.Log("### Dissonance: Scene sync finished. Setting up speaking rooms!");
            }

            AlignmentSpaceMembershipManager.Instance.onMembershipUpdatedEvent.AddListener(UpdateRoomMutes);

            // Everyone is muted first, so no voice is heard before the scene is ready and room
            // mutes are applied.
            roomHash = AlignmentSpaceMembershipManager.Instance.GetClientAlignmentSpace();
            SetAllMuteState(true);

            // A scene transition that never becomes ready leaves everyone muted until
            // cancellation.
            await UniTask.WaitUntil(() => SceneTransitionManager.Instance.IsSceneReady(), cancellationToken: token);
            if (token.IsCancellationRequested)
            {
                return;
            }
            UpdateRoomMutes();
        }
    
        public override void OnNetworkDespawn()
        {
            // Cancels any pending Init loop before unsubscribing, so Init cannot subscribe again
            // after this point.
            _isSpawnedToken.Cancel();
        
            if (comms == null)
            {
                return;
            }
            //Unsubscribe because we are no longer allive!
            comms.OnPlayerStartedSpeaking -= OnPlayerStartedSpeaking;
            comms.OnPlayerStoppedSpeaking -= OnPlayerStoppedSpeaking;

            //Also be careful and make sure we don't get any errant events after this object despawned!
            if (AlignmentSpaceMembershipManager.Instance != null)
            {
                AlignmentSpaceMembershipManager.Instance.onMembershipUpdatedEvent.RemoveListener(UpdateRoomMutes);
            }
        }
        #endregion

        #region --- Events ---
        private void OnPlayerStartedSpeaking(VoicePlayerState obj)
        {
            if (obj.IsLocalPlayer)
            {
                return;
            }
            // Compares against this object's own voice state, so only the indicator of the player
            // who is speaking turns on.
            if (comms.FindPlayer(player.PlayerId) == obj && speakingVisuals != null)
            {
                speakingVisuals.SetActive(true);
            }
        }

        private void OnPlayerStoppedSpeaking(VoicePlayerState obj)
        {
            if (obj.IsLocalPlayer)
            {
                return;
            }
            if (comms.FindPlayer(player.PlayerId) == obj && speakingVisuals != null)
            {
                speakingVisuals.SetActive(false);
            }
        }

        /// <summary>
        /// Controls local client muting all of this session's speakers. Muting individual parts of speakers is not supported
        /// at this point in time.
        /// </summary>
        public void UpdateRoomMutes()
        {
            // Rereads the room on every membership change, because the local client may have moved
            // to a different room.
            roomHash = AlignmentSpaceMembershipManager.Instance.GetClientAlignmentSpace();

            // Unmutes everyone, then mutes the room, so a player who left the room becomes audible
            // again.
            SetAllMuteState();
            MuteRoom(roomHash);
        }
        #endregion

        #region --- Utilities ---
        /// <summary>
        /// Sets everyone's  mute status simultaneously.
        /// </summary>
        /// <param name="isMuted">Whether or not everyone should be muted.</param>
        private void SetAllMuteState(bool isMuted = false)
        {
            if (verboseDebug)
            {
                Debug.Log($"### Dissonance: Setting everyone's mute status to {isMuted}");
            }
            // Also skipped before comms is found or when there is no network session.
            if (Unity.Netcode.NetworkManager.Singleton == null || comms == null)
            {
                return;
            }

            //mute everyone
            foreach (VoicePlayerState onePlayerInSession in comms.Players)
            {
                //Do not mute local player, or else we will be muted, and will not be able to talk!
                if (!onePlayerInSession.IsLocalPlayer)
                {
                    // Only the local mute flag is changed; what other clients hear is not
                    // affected.
                    onePlayerInSession.IsLocallyMuted = isMuted;
                }
            }
        }

        /// <summary>
        /// Mutes a specific room in the session's rooms. this way you can hear other people in the session!
        /// </summary>
        private void MuteRoom(uint roomToMute)
        {
            if (verboseDebug)
            {
                Debug.Log($"### Dissonance: Muting everyone in room {roomToMute}");
            }
            if (Unity.Netcode.NetworkManager.Singleton == null || comms == null)
            {
                return;
            }

            //if we are an admin, we want to hear everyone!! So skip this!
            if (ClientModeStateManager.Instance.CurrentApplication.HasFlag(_Absorber.Core.Config.ApplicationMode.Administrator))
            {
                return;  //no need to mute this time. We must hear `u a l l`, in order to HALP our students!
            }
            System.Collections.Generic.IEnumerable<ulong> clientsInAlignmentRoom = AlignmentSpaceMembershipManager.Instance.GetClientsInAlignmentSpace(roomToMute);
            foreach (VoicePlayerState onePlayerInSession in comms.Players)
            {
                //Do not mute local player, or else we will be muted, and will not be able to talk!
                if (onePlayerInSession.IsLocalPlayer)
                {
                    continue;
                }

                //skip players that are not tracked by a networked player
                if (!(onePlayerInSession.Tracker is NfgoPlayer networkedPlayer))
                {
                    continue;
                }

                //skip if not in the same room
                if (!clientsInAlignmentRoom.Contains(networkedPlayer.OwnerClientId))
                {
                    continue;
                }

                onePlayerInSession.IsLocallyMuted = true;

                if (verboseDebug)
                {
                    Debug.Log($"### Dissonance: Found client {networkedPlayer.OwnerClientId} in room {roomToMute} to mute");
                }
            }
        }
        #endregion
    }
}
