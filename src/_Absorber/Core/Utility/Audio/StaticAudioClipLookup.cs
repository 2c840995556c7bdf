/*
 * Asset singleton that maps each clip type to an audio clip. The static play call finds the
 * instance through the base's Resources lookup and plays the clip at the main camera. The instance
 * call plays at any position through the static player, or logs an error for a type with no entry.
 */
using System.Collections.Generic;
using Absorber;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using ZLogger;

namespace _Absorber.Core.Utility.Audio
{
    [AbsLog]
    public partial class StaticAudioClipLookup : ScriptableObjectSingleton<StaticAudioClipLookup>
    {
        [OdinSerialize]
        public Dictionary<AudioClipType, AudioClip> AudioClipLookup { get; private set; } = new Dictionary<AudioClipType, AudioClip>();

        public static void PlayClip(AudioClipType clip)
        {
            // With no main camera, the sound falls back to the world origin.
            var position = Camera.main == null ? Vector3.zero : Camera.main.transform.position;
            Instance.PlayClip(clip, position);
        }
        
        public void PlayClip(AudioClipType clip, Vector3 position)
        {
            if (AudioClipLookup.TryGetValue(clip, out var audioClip))
            {
                StaticAudioPlayer.PlaySound(audioClip, position);
                return;
            }

            Logger.Error(this, $"Tried to play clip {clip} that was not in the lookup table!");
        }
    }
}
