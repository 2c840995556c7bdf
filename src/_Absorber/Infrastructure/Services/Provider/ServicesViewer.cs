/*
 * Collects every service that ServiceLocator reports as added while this asset is enabled, keeping
 * them in an in-memory list.
 */
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Services.Provider
{
    [CreateAssetMenu(fileName = "ServicesViewer", menuName = "ScriptableObjects/Service/Viewer")]
    [AbsLog]
    public class ServicesViewer : ScriptableObject
    {
        /// <summary>
        /// Marked non-serialized so the collected services are never written into the asset itself.
        /// </summary>
        [System.NonSerialized] private readonly List<IService> _services = new();

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable ties the static event handler to
        /// the asset's enabled lifetime, so services added while it is disabled are not recorded.
        /// </summary>
        private void OnEnable()
        {
            ServiceLocator.ServiceAdded += OnServiceAdded;
        }
        private void OnDisable()
        {
            ServiceLocator.ServiceAdded -= OnServiceAdded;
        }

        private void OnServiceAdded(IService service)
        {
            _services.Add(service);
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<ServicesViewer>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // If the logger has somehow managed to get a setup before the Start Up app, recreate it
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<ServicesViewer>);
        }
        #endregion
    }
}
