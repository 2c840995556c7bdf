/*
 * Lets an object play clips from its own position through the shared static player, silently
 * skipping when disabled or given no clip.
 */
using UnityEngine;

namespace _Absorber.Core.Utility.Audio
{
    public class StaticAudioSource : MonoBehaviour
    {
        public bool IsEnabled { get; set; } = true;

        public void PlaySound(AudioClip clip)
        {
            if (!IsEnabled || clip == null)
            {
                return;
            }
            StaticAudioPlayer.PlaySound(clip, transform.position);
        }
    }
    
}
