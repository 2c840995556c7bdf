/*
 * Lists the feature types of a WFS-style server and returns one named, deferred download for each.
 * The constructor formats the base endpoint and builds a URL extension template with matching
 * values from the definition's feature cap and extra data. LoadFeatureCollections first fetches
 * GetCapabilities and reads each FeatureType's Name and Title. It then wraps a DownloadFeature
 * call in a UniPromise for every entry that has a name. Capability failures produce an empty list,
 * auth and status failures are also reported through StateChanged, and a feature download that
 * fails resolves to null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Xml;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;

using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Layers
{
    [AbsLog]
    [UsedImplicitly]
    public class ExternalVectorLayerGeoServerProvider : IExternalVectorLayerProvider
    {
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Not readonly, so OnRuntimeInitializeOnLoadMethod can swap in a new Lazy.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<ExternalVectorLayerGeoServerProvider>());
        /// <summary>
        /// Caps both the capabilities request and each feature download; it is linked with the
        /// caller's token, so whichever fires first cancels the request.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15);
        public event Action<ServiceState> StateChanged;
        public bool IsDynamic => true;

        private readonly ExternalVectorLayerDefinition _definition;
        private readonly string _endPoint;
        
        /// <summary>
        /// Grows by one "{&amp;key}" placeholder per usable Data entry and stays in step, key for
        /// key, with _requestExtensionValues. For example, Data {"layer": "roads"} gives
        /// "{&amp;count}{&amp;layer}" with values count and "roads".
        /// </summary>
        private readonly String _requestExtension = "{&count}";
        private readonly List<DefaultUrlTemplateFormatter.UrlExtensionEntry> _requestExtensionValues = new();

        public ExternalVectorLayerGeoServerProvider(ExternalVectorLayerDefinition definition)
        {
            var externalEndpoint = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);

            var maxVisibleEntities = definition.MaxVisibleFeatures;
            _requestExtensionValues.Add(new DefaultUrlTemplateFormatter.UrlExtensionEntry("count", maxVisibleEntities));
        
            _definition = definition;
            // Formatted once here, because GetCapabilitiesTail, which starts with '&', is later
            // appended to this string directly.
            _endPoint = externalEndpoint.Format();

            // Without Data, only the count extension is sent.
            if (definition.Data == null)
            {
                return;
            }
        
            foreach (var (key, jToken) in definition.Data)
            {
                if (jToken == null)
                {
                    continue;
                }

                // The doubled braces in the interpolated string produce a literal "{&key}"
                // placeholder.
                var urlSequence = $"{{&{key}}}";
                var urlValue = jToken.ToObject<object>();

                // Entries whose token converts to null are skipped, so no placeholder is ever
                // added without a matching value.
                if (urlValue == null)
                {
                    continue;
                }
                
                _requestExtension += urlSequence;
                _requestExtensionValues.Add(new DefaultUrlTemplateFormatter.UrlExtensionEntry(key, urlValue));
            }
        }
        
        private const string GetCapabilitiesTail = "&service=wfs&version=2.0.0&request=GetCapabilities";
        
        public async UniTask<List<IExternalVectorLayerProvider.NamedFeatureCollection>> LoadFeatureCollections(CancellationToken token)
        {
            var entryList = await GetCapabilities(token);
            // Any capabilities failure comes back as null and becomes an empty list here, so
            // callers get no layers instead of an exception.
            if (entryList == null)
            {
                return new List<IExternalVectorLayerProvider.NamedFeatureCollection>();
            }
            
            var namedPromises = BuildFeatureCollectionPromises(entryList, token);
            return namedPromises;
        }
        
        private async UniTask<List<ManifestEntry>> GetCapabilities(CancellationToken token)
        {
            var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeoutSource.CancelAfter(DefaultTimeout);
            token = timeoutSource.Token;
            
            using var handler  = new HttpClientHandler();
            handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                
            using var client = new DnsHttpClient(handler);
            
            HttpResponseMessage result;
            try
            {
                // Any exception, including cancellation by the 15-second timeout, returns null
                // without raising StateChanged.
                result = await client.GetAsync(_endPoint + GetCapabilitiesTail, token);
            }
            catch (Exception)
            {
                return null;
            }

            if (result == null)
            {
                return null;
            }
            
            // Unauthorized must return null always
            if (result.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.Unauthorized)
            {
                // Checked before IsSuccessStatusCode because 401 and 403 are also non-success
                // codes and would otherwise be reported as Offline.
                StateChanged?.Invoke(ServiceState.Unauthorized);
                return null;
            }

            // If it cannot download data then return
            if (!result.IsSuccessStatusCode)
            {
                AsyncUtils.RunOnMainThread(() =>
                    Logger.ZLogWarning($"MapColonies 3DTile Layer failed to download xml data, status code {result.StatusCode}")
                );
                StateChanged?.Invoke(ServiceState.Offline);
                return null;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops Load from resolving external entities or DTDs referenced by
            // the response.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(await result.Content.ReadAsStreamAsync());
            // Matching uses the element's qualified name, so only unprefixed FeatureType elements
            // are found. The same applies to the Name and Title checks below.
            var capabilities = xmlDoc.GetElementsByTagName("FeatureType");
            var entryList = new List<ManifestEntry>();
                    
            foreach (XmlElement child in capabilities)
            {
                var childNodes = child.ChildNodes;
                // An entry is added even if no Name child is found; BuildFeatureCollectionPromises
                // filters those out.
                var entry = new ManifestEntry();
                foreach (XmlNode childNode in childNodes)
                {
                    switch (childNode.Name)
                    {
                        case "Name":
                            entry.Name =  childNode.InnerText;
                            break;
                        case "Title":
                            entry.Title = childNode.InnerText;
                            break;
                    }
                }
                
                entryList.Add(entry);
            }
            
            return entryList;
        }

        private List<IExternalVectorLayerProvider.NamedFeatureCollection> BuildFeatureCollectionPromises(List<ManifestEntry> entryList, CancellationToken token)
        {
            List<IExternalVectorLayerProvider.NamedFeatureCollection> promises = new();
            foreach (var entry in entryList)
            {
                // The name is sent in the feature request, so nameless entries are skipped. A null
                // or empty Title is still passed on as the display name.
                if (string.IsNullOrEmpty(entry.Name))
                {
                    continue;
                }
                
                var row = new IExternalVectorLayerProvider.NamedFeatureCollection(entry.Title, BuildPromise(entry, token));
                promises.Add(row);
            }

            return promises;
        }

        private UniPromise<DynamicFeatureCollection> BuildPromise(ManifestEntry entry, CancellationToken token)
        {
            return new UniPromise<DynamicFeatureCollection>(() => DownloadFeature(entry, token));
        }
        
        private async UniTask<DynamicFeatureCollection> DownloadFeature(ManifestEntry entry, CancellationToken token)
        {
            var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeoutSource.CancelAfter(DefaultTimeout);
            token = timeoutSource.Token;
            using var client = new DnsHttpClient();
            
            // Every feature type shares the same extension template and values built by the
            // constructor.
            var formatter = new GetFeatureFormatter(_definition.UriTemplate, _definition.ApiKey, entry.Name, _requestExtension, _requestExtensionValues, 1.5f);
            var jsonEndpoint = formatter.Format();
            
            var json = await client.GetAsString(jsonEndpoint, token);
            // A null or empty body counts as a failed download: it is logged at debug level and
            // yields null rather than throwing.
            if (string.IsNullOrEmpty(json))
            {
                Logger.ZLogDebug($"Json named {entry.Name} at {formatter.FormatExample()} could not be downloaded!");
                return null;
            }
            
            var featureCollection = await json.DeserializeAsync(token);
            if (featureCollection == null)
            {
                Logger.ZLogError($"Json named {entry.Name} at {formatter.FormatExample()} is invalid!");
                return null;
            }
            
            // Leaving this block switches back to the context captured here. The id generation and
            // conversion run on the thread pool, but the caller resumes on its original context.
            await using (UniTask.ReturnToCurrentSynchronizationContext())
            {
                await UniTask.SwitchToThreadPool();
                
                // Generate ids to make them unique
                featureCollection.GenerateOptionalIds();
                
                var dynamicCollection = featureCollection.ToDynamicFeatureCollection();
                
                return dynamicCollection;
            }
        }
        
        /// <summary>
        /// Runs at the start of each play session. If a logger was already created, the Lazy is
        /// replaced so that the next access builds a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ExternalVectorLayerGeoServerProvider>());
            }
        }
        
        /// <summary>
        /// Holds the Name and Title text read from one FeatureType element. Either field stays null
        /// when its child element is missing.
        /// </summary>
        private record struct ManifestEntry
        {
            public string Name;
            public string Title;
        }
    }
}
