/*
 * Routes one-shot sounds through the audio source of the most recently awoken instance. The
 * positional call moves that instance's transform to the given point before playing.
 */
using UnityEngine;

namespace _Absorber.Core.Utility.Audio
{
    public class StaticAudioPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioSource  audioSource;
        
        private static StaticAudioPlayer instance;

        /// <summary>
        /// Each Awake replaces the stored instance, so the last one to wake wins.
        /// </summary>
        private void Awake() => instance = this;

        public static void PlaySound(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            
            instance.audioSource.PlayOneShot(clip);
        }

        public static void PlaySound(AudioClip audioClip, Vector3 sourceLocation)
        {
            instance.transform.position = sourceLocation;
            instance.audioSource.PlayOneShot(audioClip);
        }
    }
}
