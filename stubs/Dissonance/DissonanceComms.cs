// Stand-in for Dissonance Voice's DissonanceComms (voice chat library): the voice session component. It lists the players that the
// network integration tracks (no audio travels); the host reports who speaks (SetSpeaking), as the voice network would.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Dissonance
{
    public class DissonanceComms : MonoBehaviour
    {
        private readonly List<VoicePlayerState> _players = new List<VoicePlayerState>();

        public event Action<VoicePlayerState> OnPlayerStartedSpeaking;
        public event Action<VoicePlayerState> OnPlayerStoppedSpeaking;

        /// <summary>Whether the local microphone is muted (nothing is sent while it is).</summary>
        public bool IsMuted { get; set; }

        public ReadOnlyCollection<VoicePlayerState> Players => _players.AsReadOnly();

        public VoicePlayerState FindPlayer(string playerId) => _players.FirstOrDefault(p => p.Name == playerId);

        /// <summary>A networked player joins the voice session (the network integration calls it when the player spawns).</summary>
        public void TrackPlayerPosition(IDissonancePlayer player)
        {
            var state = FindPlayer(player.PlayerId);
            if (state == null)
            {
                state = new VoicePlayerState(player.PlayerId);
                _players.Add(state);
            }
            state.Tracker = player;
            state.IsLocalPlayer = player is Integrations.Unity_NFGO.NfgoPlayer { IsLocalPlayer: true };
        }

        public void StopTracking(IDissonancePlayer player) => _players.RemoveAll(p => p.Tracker == player);

        /// <summary>Host side: the voice network reports that a player started or stopped speaking.</summary>
        public void SetSpeaking(string playerId, bool speaking)
        {
            var state = FindPlayer(playerId);
            if (state == null || state.IsSpeaking == speaking) return;
            state.IsSpeaking = speaking;
            (speaking ? OnPlayerStartedSpeaking : OnPlayerStoppedSpeaking)?.Invoke(state);
        }
    }
}
