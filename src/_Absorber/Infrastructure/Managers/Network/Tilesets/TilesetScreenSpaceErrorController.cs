/*
 * Exposes a network singleton's inspector-set multiplier, kept between 0 and 1, as a squared
 * factor that static callers read without holding the instance.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network.Tilesets
{
    [AbsLog("")]
    public class TilesetScreenSpaceErrorController : AbsorberNetworkSingleton<TilesetScreenSpaceErrorController>
    {
        [field: SerializeField, Range(0,1)]
        public double ScreenSpaceMultiplier { get; private set; } = 1;
        public static double ScreenSpaceResolutionMultiplier
        {
            get
            {
                // Falls back to 1, meaning no scaling, when no instance exists or it is not
                // spawned on the network.
                if(Instance == null || !Instance.IsSpawned) return 1;
                
                double mult = Instance.ScreenSpaceMultiplier;
                
                // Squaring keeps the result within 0 to 1: a multiplier of 0.5 yields 0.25 and 1
                // stays 1.
                return mult * mult;
            }
        }
        
        #region Static Context
        private static ILogger Logger => _loggerLazy.Value;
        static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<TilesetScreenSpaceErrorController>);

        /// <summary>
        /// At play start, replaces an already created logger with a new Lazy so a fresh one is
        /// built on next use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<TilesetScreenSpaceErrorController>);
            }
        }
        #endregion Static Context
      
    }
}
