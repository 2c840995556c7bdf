/*
 * Gives the class a static logger, created lazily on first use of Logger and rebuilt at subsystem
 * registration if one already existed.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCoordination
{
    [AbsLog]
    public class NetworkFeatureCoordinator
    {
        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Checking IsValueCreated skips the swap when no logger was ever built, so an unused
            // Lazy is kept as is.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new (ZLog.GetLogger<NetworkFeatureCoordinator>);
            }
        }
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<NetworkFeatureCoordinator>);
    }
}
