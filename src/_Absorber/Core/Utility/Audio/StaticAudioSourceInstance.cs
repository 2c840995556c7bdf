/*
 * Obsolete self-destroying one-shot: set the clip and the location, then call Init to play from
 * there. Update destroys the object once playback ends.
 */
using System;
using UnityEngine;

namespace _Absorber.Core.Utility.Audio
{
    [Obsolete]
    public class StaticAudioSourceInstance : MonoBehaviour
    {
        private AudioSource _source;
        public AudioClip AudioClip { get; set; }
        public Vector3 SourceLocation { get; set; }

        public void Init()
        {
            _source = gameObject.GetComponent<AudioSource>();
            transform.position = SourceLocation;
            _source.PlayOneShot(AudioClip);
        }

        private void Update()
        {
            // Before Init no source is cached, so the object stays alive.
            if (!_source)
                return;

            if (!_source.isPlaying)
            {
                Destroy(gameObject);
            }
        }
    }
}
