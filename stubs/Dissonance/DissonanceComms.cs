// Stand-in for Dissonance Voice's DissonanceComms (voice chat library): the voice session component; no audio network here, so no remote player ever joins or speaks.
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

        public ReadOnlyCollection<VoicePlayerState> Players => _players.AsReadOnly();

        public VoicePlayerState FindPlayer(string playerId) => _players.FirstOrDefault(p => p.Name == playerId);
    }
}
