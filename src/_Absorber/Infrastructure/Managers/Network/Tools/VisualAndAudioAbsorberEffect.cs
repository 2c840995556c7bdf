/*
 * Plays a one-shot sound at the object's position together with a particle system, waits for the
 * particles to stop, then destroys the whole GameObject.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Utility.Audio;
using Cysharp.Threading.Tasks;
using System.Threading;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network.Tools
{
    [AbsLog("")]
    public class VisualAndAudioAbsorberEffect : AbsorberEffect
    {
        [SerializeField] AudioClip audioClip;
        [SerializeField] ParticleSystem visualEffect;

        protected override async UniTaskVoid FireEffect()
        {
            StaticAudioPlayer.PlaySound(audioClip, transform.position);
            visualEffect.Play();
            try
            {
                // The wait ends when the particles stop, the object is destroyed, or twice the
                // system's main duration passes; a 1.5 second effect times out after 3 seconds.
                await UniTask.WaitUntil(() => !visualEffect.isPlaying, cancellationToken: destroyCancellationToken).Timeout(
                    TimeSpan.FromSeconds(visualEffect.main.duration * 2));
            }
            catch
            {
                // The catch takes every exception, so both a timeout and a cancellation caused by
                // destruction log this warning.
                Logger.Warning(this, visualEffect.gameObject.name + " that is part of " + gameObject.name +
                                       " didnt finish playing the effect and timed out, make sure the effect isnt set to looping");
            }
            finally
            {
                // Unity's null check skips Destroy when the GameObject is already gone, as after a
                // cancellation.
                if (gameObject != null)
                {
                    Destroy(gameObject);
                }
            }
        }

        #region Static Context  
        static ILogger Logger => _loggerLazy.Value;

        static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<VisualAndAudioAbsorberEffect>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<VisualAndAudioAbsorberEffect>);
            }
        }
        #endregion Static Context
    }
}
