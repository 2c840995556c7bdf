/*
 * Starts base initialization for a places-search definition, logs a loading message and then
 * completes at once.
 */
using System.Threading;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;
using ZLogger;

namespace _Absorber.Infrastructure.Services.PlacesSearch
{
    [AbsLog]
    public class PlacesSearchService : BaseService<PlacesSearchDefinition>
    {
        public override UniTask InitializeService(PlacesSearchDefinition definition, CancellationToken token = default)
        {
            // The base task is not awaited, so the completed task below can be returned before
            // base initialization has finished.
            base.InitializeService(definition, token);
            Logger.ZLogInformation($"Loading PlacesSearch Service!");
            
            return UniTask.CompletedTask;
            
        }

        #region Logger

        /// <summary>
        /// The logger is built on first use. The load hook below drops a logger built before scene
        /// load, so the next use builds a fresh one.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<PlacesSearchService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // If the logger has somehow managed to get a setup before the Start Up app, recreate it
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<PlacesSearchService>);
        }
        #endregion
    }
}
