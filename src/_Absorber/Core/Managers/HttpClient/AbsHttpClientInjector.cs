/*
 * ScriptableObject singleton that holds a serialized IAbsHttpClientFactory. Each GetClient call
 * goes to that factory's CreateClient, so the factory assigned on the asset decides which client
 * callers get.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient;
using _Absorber.Core.Singleton;
using UnityEngine;

namespace _Absorber.Core.Managers.HttpClient
{
    [AbsLog]
    public class AbsHttpClientInjector : ScriptableObjectSingleton<AbsHttpClientInjector>
    {
        #region Data

        [SerializeField] private IAbsHttpClientFactory _defaultFactory;

        #endregion
        
        public IAbsHttpClient GetClient()
        {
            // If no factory is assigned, _defaultFactory is null and this call throws
            // NullReferenceException.
            return _defaultFactory.CreateClient();
        }
        
        #region Logger

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<AbsHttpClientInjector>);
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Recreates the logger at subsystem registration, but only if it was already created, so
        /// logger state kept from an earlier play session is dropped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<AbsHttpClientInjector>);
            }
        }
        #endregion
    }
}
