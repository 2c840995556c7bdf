/*
 * Holds only a class-level logger for MapillaryPbfFeatureRequester. The logger is created lazily
 * and replaced at play-mode start if one already existed, so a stale logger is not reused when
 * static state survives between sessions.
 */
using Microsoft.Extensions.Logging;
using System;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager.Requesters
{
    [AbsLog("")]
    public class MapillaryPbfFeatureRequester
    {
        private static Lazy<ILogger> _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<MapillaryPbfFeatureRequester>());
        private static ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<MapillaryPbfFeatureRequester>());
            }
        }
    }
}
