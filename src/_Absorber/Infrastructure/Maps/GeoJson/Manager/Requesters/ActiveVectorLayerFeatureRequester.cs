/*
 * Fetches one GeoJSON vector layer over HTTP and parses it into an active feature collection.
 * Construction fixes the URL, layer name, delay and feature cap. AwakeInjection switches the
 * requester on, and PerformRequest returns nothing until then. Each request opens the response
 * stream, parses it with the cancellation token, logs the parse time through the main thread and
 * returns null instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Utility.Extensions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager.Requesters
{
    [AbsLog]
    public class ActiveVectorLayerFeatureRequester : IActiveLayerRequester
    {
        public string LayerName { get; }
        
        public bool Enabled
        {
            get => _enabled;
            set => ChangeEnabledState(value);
        }
        
        public int MaxVisibleFeatures { get; }
        
        public float RequestDelay { get; }
        
        public string Url { get; }

        private bool _enabled;
        
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ActiveVectorLayerFeatureRequester>);

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at Unity's subsystem registration step. If the lazy logger was already resolved, it
        /// is replaced so the next use fetches a fresh logger, which matters when static fields
        /// survive between play sessions.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<ActiveVectorLayerFeatureRequester>);
            }
        }

        public ActiveVectorLayerFeatureRequester(string url, string layerName, float delay = 10, int maxElements = 150)
        {
            LayerName = layerName;
            Url = url;
            RequestDelay = delay;
            // A non-positive cap falls back to 100, not to the parameter's default of 150:
            // maxElements 0 gives 100.
            if (maxElements <= 0)
            {
                maxElements = 100;
            }
            MaxVisibleFeatures = maxElements;
        }

        public void AwakeInjection()
        {
            Enabled = true;
        }

        public async UniTask<ActiveFeatureCollection> PerformRequest(CancellationToken token)
        {
            try
            {
                // A disabled requester returns null without any network traffic.
                if (!_enabled) return null;
                
                var httpClient = new System.Net.Http.HttpClient();
                await using var httpStream = await httpClient.GetStreamAsync(Url);

                // Timing starts once the response stream is open, so it covers reading and parsing
                // the stream but not the wait for the response.
                var watch = Stopwatch.StartNew();
                var collection = await ActiveFeatureCollectionExtensions.FromStream(httpStream, token);
                watch.Stop();
                
                // The log call goes through RunOnMainThread, so it is written on the main thread
                // whichever thread the await resumed on.
                AsyncUtils.RunOnMainThread(() =>
                {
                    Logger.ZLogDebug($"Took {watch.ElapsedMilliseconds}ms to load active feature layer {LayerName}");
                });
                
                return collection;

            }
            catch (Exception e)
            {
                // Any failure, including cancellation and HTTP errors, is logged as a warning and
                // becomes a null result.
                Logger.ZLogWarning($"Error requesting vector layer: {e}");
            }

            return null;
        }

        private void ChangeEnabledState(bool state)
        {
            _enabled = state;
        }
    }
}
