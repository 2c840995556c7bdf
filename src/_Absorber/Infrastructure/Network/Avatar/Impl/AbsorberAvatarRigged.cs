/*
 * Checks on network spawn that the serialized Animator and Avatar are assigned and that the Avatar
 * is a valid humanoid, and logs an error if not. Base spawn logic runs before the check and is not
 * undone on failure. The static logger is created lazily.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Network.Avatar.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.Avatar.Impl
{
    [AbsLog("")]
    public class AbsorberAvatarRigged : AbsorberAvatarBase
    {
        [SerializeField] private UnityEngine.Avatar avatar;
        [SerializeField] private Animator animator;


        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AbsorberAvatarRigged>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // A logger created in an earlier play session is dropped, so the next use builds a
            // fresh one; an untouched lazy is left as it is.
            if (_loggerLazy.IsValueCreated is false) return;
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AbsorberAvatarRigged>);
        }

        /// <summary>
        /// A missing Animator or Avatar, or an Avatar that is invalid or not humanoid, is only
        /// logged; spawn carries on and nothing else is changed.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            // Runs the base spawn first, so it takes effect even when the checks below fail.
            base.OnNetworkSpawn();

            if (!animator || !avatar || avatar.isValid is false || avatar.isHuman is false)
            {
                Logger.Error(this, "Failed to setup avatar for AbsorberAvatarRigged! Check your prefabs");
                return;
            }
        }
    }
}
