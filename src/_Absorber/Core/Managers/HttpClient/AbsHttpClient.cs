/*
 * Static entry point that fetches an HTTP client from the AbsHttpClientInjector instance and keeps
 * a lazily created logger.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient;
using UnityEngine;

namespace _Absorber.Core.Managers.HttpClient
{
    [AbsLog]
    public class AbsHttpClient
    {
        public static IAbsHttpClient GetClient()
        {
            return AbsHttpClientInjector.Instance.GetClient();
        }
        
        #region Logger

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<AbsHttpClient>);
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration, before scenes load. It replaces the lazy logger only if
        /// one was already created, so static state kept between play sessions gets a fresh logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<AbsHttpClient>);
            }
        }
        #endregion
    }
}
