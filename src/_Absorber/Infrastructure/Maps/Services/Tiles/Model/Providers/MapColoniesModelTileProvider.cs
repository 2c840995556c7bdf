/*
 * Streams metadata of 3D tilesets found in a MapColonies CSW catalogue. Each enumeration switches
 * to the thread pool and posts the query built by CreatePostRequestXml. ParseRecords turns the
 * answer into (name, URL) pairs, then all metadata loads start at once and each result is yielded
 * as it completes. Catalogue failures are logged on the main thread and reported as Offline
 * through StateChanged, which ends the sequence with no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers.Utils;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers
{
    /// <summary>
    /// 3D tilesets listed in a MapColonies CSW catalogue: one GetRecords query for the 3D records,
    /// then each record's tileset link is loaded through TilesetMetadataLoader (which reuses the
    /// data store's stored metadata). Only the host queries; clients get an empty sequence.
    /// </summary>
    [AbsLog]
    [UsedImplicitly]
    public partial class MapColoniesModelTileProvider : IModelTileProvider
    {
        /// <summary>
        /// Query appended to each tileset link; {ApiKey} is filled from the definition's ApiKey
        /// when the link is formatted.
        /// </summary>
        private const string DefaultKeyFormat = "token={ApiKey}";
        /// <summary>
        /// Keys in the definition's Data that, when present, override the token format and the link
        /// scheme.
        /// </summary>
        private const string TokenKeyFormatDataKey = "TokenKeyFormat";
        private const string LinkSchemeDataKey = "LinkScheme";
        private const string DefaultLinkScheme = "3D_LAYER";
        /// <summary>
        /// Used both as the query's typeNames and as the tag searched for in the answer.
        /// GetElementsByTagName matches the qualified name, so records must carry the mc prefix to
        /// be found.
        /// </summary>
        private const string RecordElement = "mc:MC3DRecord";

        private readonly ModelTileLayerDefinition _definition;
        private readonly string _endPoint;
        private readonly string _tokenKeyFormat;
        private readonly string _linkScheme;
        /// <summary>
        /// Resolved lazily on the first GetModelTileCacheAsync call. If no DataStoreService is
        /// registered it stays null, and the lookup is tried again on the next call.
        /// </summary>
        private DataStoreService _dataStore;

        public MapColoniesModelTileProvider(ModelTileLayerDefinition definition)
        {
            _definition = definition;
            _endPoint = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey).Format();
            _tokenKeyFormat = ReadData(definition, TokenKeyFormatDataKey) ?? DefaultKeyFormat;
            _linkScheme = ReadData(definition, LinkSchemeDataKey) ?? DefaultLinkScheme;
        }

        public event Action<ServiceState> StateChanged;

        /// <summary>
        /// Nothing runs until the sequence is enumerated, and each enumeration runs the whole query
        /// again.
        /// </summary>
        public IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken externalToken)
        {
            _dataStore ??= ServiceLocator.GetByType<DataStoreDefinition>().FirstOrDefault() as DataStoreService;

            return UniTaskAsyncEnumerable.Create<NetworkedTilesetData?>(async (writer, token) =>
            {
                // On a client the sequence completes at once, with no items and no StateChanged
                // event.
                if (!NetworkManager.Singleton.IsServer) return;

                // From here the work runs on the thread pool, which is why logging is passed back
                // through RunOnMainThread; StateChanged is raised on the pool thread.
                await UniTask.SwitchToThreadPool();
                // Linking both tokens lets either the caller's token or the enumerator's
                // cancellation stop the query and every load.
                using var source = CancellationTokenSource.CreateLinkedTokenSource(externalToken, token);
                token = source.Token;

                List<(string Name, Uri Url)> records;
                try
                {
                    records = await QueryRecords(token);
                }
                catch (Exception e) when (e is HttpRequestException or XmlException or OperationCanceledException)
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"{_definition.ServiceName}: catalogue query failed: {e.Message}"));
                    StateChanged?.Invoke(ServiceState.Offline);
                    return;
                }

                if (records == null)
                {
                    StateChanged?.Invoke(ServiceState.Offline);
                    return;
                }

                // All loads start together, and WhenEach yields them in completion order, not
                // record order.
                var tasks = records
                    .Select(r => TilesetMetadataLoader.DownloadTilesetMetadata(r.Name, r.Url, _dataStore, token))
                    .ToList();
                await foreach (var result in UniTask.WhenEach(tasks))
                    await writer.YieldAsync(result.Result);
            });
        }

        private async UniTask<List<(string Name, Uri Url)>> QueryRecords(CancellationToken token)
        {
            using var handler = new HttpClientHandler { ClientCertificateOptions = ClientCertificateOption.Manual };
            using var client = new DnsHttpClient(handler);
            // Asks for a single page: records start at position 1, the first in CSW numbering, and
            // at most 9999 are requested, with no further pages.
            using var content = new StringContent(CreatePostRequestXml(1, 9999), Encoding.UTF8, "application/xml");
            using var response = await client.PostAsync(_endPoint, content, token);
            if (!response.IsSuccessStatusCode)
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"{_definition.ServiceName}: catalogue answered {response.StatusCode}"));
                return null;
            }

            // With no resolver, external DTDs or entities named in the answer are not fetched
            // while parsing. A malformed answer throws XmlException, which the caller catches.
            var document = new XmlDocument { XmlResolver = null };
            document.Load(await response.Content.ReadAsStreamAsync(token));
            return ParseRecords(document);
        }

        /// <summary>
        /// A CSW 2.0.2 GetRecords query for full 3D records (mc:type RECORD_3D).
        /// </summary>
        private static string CreatePostRequestXml(int startPosition, int maxRecords)
        {
            var csw = (XNamespace)"http://www.opengis.net/cat/csw/2.0.2";
            var ogc = (XNamespace)"http://www.opengis.net/ogc";

            var root = new XElement(csw + "GetRecords",
                new XAttribute("outputFormat", "application/xml"),
                new XAttribute("outputSchema", "http://schema.mapcolonies.com/3d"),
                new XAttribute("service", "CSW"),
                new XAttribute("version", "2.0.2"),
                new XAttribute("startPosition", startPosition.ToString()),
                new XAttribute("maxRecords", maxRecords.ToString()),
                new XAttribute(XNamespace.Xmlns + "mc", "http://schema.mapcolonies.com/3d"),
                new XAttribute(XNamespace.Xmlns + "csw", "http://www.opengis.net/cat/csw/2.0.2"),
                new XAttribute(XNamespace.Xmlns + "ogc", "http://www.opengis.net/ogc"),
                new XElement(csw + "Query",
                    new XAttribute("typeNames", RecordElement),
                    new XElement(csw + "ElementSetName", "full"),
                    new XElement(csw + "Constraint",
                        new XAttribute("version", "1.1.0"),
                        new XElement(ogc + "Filter",
                            new XElement(ogc + "PropertyIsEqualTo",
                                new XElement(ogc + "PropertyName", "mc:type"),
                                new XElement(ogc + "Literal", "RECORD_3D"))))));

            return new XDocument(root).ToString();
        }

        /// <summary>
        /// Each record's name (product name, else id) and its tileset link of the configured
        /// scheme, with the token query appended. Records without such a link are skipped.
        /// </summary>
        private List<(string Name, Uri Url)> ParseRecords(XmlDocument document)
        {
            var records = new List<(string, Uri)>();
            foreach (XmlNode record in document.GetElementsByTagName(RecordElement))
            {
                string name = null, id = null, link = null;
                foreach (XmlNode child in record.ChildNodes)
                {
                    // child.Name is the qualified name, so these cases match only the mc prefix.
                    // When several links have the configured scheme, the last one wins.
                    switch (child.Name)
                    {
                        case "mc:productName":
                            name = child.InnerText;
                            break;
                        case "mc:id":
                            id = child.InnerText;
                            break;
                        case "mc:links" when child.Attributes?.GetNamedItem("scheme")?.Value == _linkScheme:
                            link = child.InnerText;
                            break;
                    }
                }

                if (string.IsNullOrWhiteSpace(link)) continue;
                // The token query is joined with "&" if the link already has a query, else with
                // "?". For example, a link ending in tileset.json?v=2 gets &token=..., while one
                // ending in tileset.json gets ?token=....
                var separator = link.Contains('?') ? "&" : "?";
                var url = new DefaultUrlTemplateFormatter($"{link}{separator}{_tokenKeyFormat}", _definition.ApiKey).Format();
                // A URL that is not absolute is dropped without a log. The name falls back to the
                // id, then to the URL's path.
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                    records.Add((name ?? id ?? uri.AbsolutePath, uri));
            }

            return records;
        }

        /// <summary>
        /// Returns null when the definition has no Data or lacks the key, so the caller's default
        /// applies.
        /// </summary>
        private static string ReadData(ModelTileLayerDefinition definition, string key) =>
            definition.Data != null && definition.Data.TryGetValue(key, out var token) ? token.ToObject<string>() : null;
    }
}
