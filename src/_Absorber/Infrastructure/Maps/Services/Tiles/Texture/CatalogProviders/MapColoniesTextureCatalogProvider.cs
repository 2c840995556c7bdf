/*
 * Builds a list of texture layer definitions from a MapColonies CSW catalog. GetCatalogServices
 * first checks that the catalog endpoint answers within TimeoutMs. It then posts a CSW GetRecords
 * query for raster records, pulls WMTS capability URLs out of the reply, fetches them in parallel
 * and turns every Layer element of each capabilities document into a TextureLayerDefinition. The
 * endpoint and token query format are fixed in the constructor and reused by every call. Failures
 * before the capability fetches return null, while a bad single capability response only skips
 * that response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.HttpClient;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.CatalogProviders
{
    [AbsLog()]
    public class MapColoniesTextureCatalogProvider : ITextureCatalogProvider
    {
        /// <summary>
        /// Source of the ServiceName used in log messages and of the ApiKey and LayerProvider
        /// copied into each produced layer.
        /// </summary>
        private readonly TextureLayerCatalogDefinition _definition;

        /// <summary>
        /// Catalog URL built once from UriTemplate and ApiKey, and used for both the reachability
        /// check and the POST.
        /// </summary>
        private readonly string _endPoint;
        private const string DefaultKeyFormat = "token={ApiKey}";
        /// <summary>
        /// Query text appended after '?' to every WMTS capabilities URL and every layer tile
        /// template. It comes from Data["TokenKeyFormat"], or DefaultKeyFormat when that entry is
        /// absent.
        /// </summary>
        private readonly string _tokenKeyFormat;

        /// <summary>
        /// Milliseconds passed to CanReachUri, used by the reachability check only.
        /// </summary>
        private const int TimeoutMs = 2000;

        public MapColoniesTextureCatalogProvider(TextureLayerCatalogDefinition definition)
        {
            _definition = definition;

            var template = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
            _endPoint = template.Format();
            
            if (definition.Data != null && definition.Data.TryGetValue("TokenKeyFormat", out var keyToken))
            {
                var keyFormat = keyToken.ToObject<string>();
                // A TokenKeyFormat entry holding JSON null converts to a null string, so the
                // default is used instead.
                _tokenKeyFormat = keyFormat ?? DefaultKeyFormat;
            }
            else
            {
                _tokenKeyFormat = DefaultKeyFormat;
            }
        }

        public async UniTask<IEnumerable<TextureLayerDefinition>> GetCatalogServices(CancellationToken token)
        {

            Logger.ZLogDebug($"Attempting to download data for TilesetCatalog {_definition.ServiceName}");
            using var handler = new HttpClientHandler();
            // With Manual, the handler does not pick client certificates from the store on its
            // own.
            handler.ClientCertificateOptions = ClientCertificateOption.Manual;


            // Each call creates and disposes its own handler and client, so no connection state is
            // shared between calls.
            using var client = new DnsHttpClient(handler);

            //part 1 - ping the catalog 
            var pingTest = await client.CanReachUri(_endPoint, TimeoutMs, token);
            if (!pingTest)
            {
                Logger.ZLogWarning($"Failed to reach uri for service {_definition.ServiceName}: Timeout");
                // An unreachable catalog gives null, not an empty set.
                return null;
            }

            //cant do await client.PostAsync with groups or results returned with more than 10 records
            //need to send filtered and paginated request for records in order to process the information
            var content = new StringContent(CreatePostRequestXml(1, 9999), Encoding.UTF8, "application/xml");
            var result = await client.PostAsync(_endPoint, content, token);
            if (result == null || !result.IsSuccessStatusCode)
            {
                Logger.ZLogWarning($"Failed to download xml data, status code {result?.StatusCode}");
                return null;
            }

            // A null XmlResolver keeps Load from fetching external DTDs or entities referenced by
            // the reply. Unlike the capability parse below, a malformed catalog reply is not
            // caught here, so the XmlException leaves the method.
            var xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.Load(await result.Content.ReadAsStreamAsync());
            

            // The result is a set, so records pointing at the same WMTS URL are fetched once.
            var recordUrlList = ParseResponseRasterRecords(xmlDoc, _tokenKeyFormat);

            var taskList = new List<Task<HttpResponseMessage>>();

            foreach (var recordCapabilitiesUrl in recordUrlList)
            {
                // Each record URL already ends with the token query and is formatted with ApiKey
                // the same way as the catalog endpoint.
                var template = new DefaultUrlTemplateFormatter(recordCapabilitiesUrl, _definition.ApiKey);
                var recordEndpoint = template.Format();
                taskList.Add(client.GetAsync(recordEndpoint, token).AsTask());
            }

            // All GETs run at once; awaiting WhenAll rethrows if any request faults or is
            // cancelled, so one failed fetch ends the whole call.
            var completedTasks = await Task.WhenAll(taskList);
            if (completedTasks == null)
            {
                Logger.ZLogError(
                    $"TilesetCatalog {_definition.ServiceName} read from catalog but failed to get capabilities!");
                return null;
            }

            // A set, so layers that compare equal across capability documents are kept once;
            // equality is whatever TextureLayerDefinition defines.
            var definitions = new HashSet<TextureLayerDefinition>();
            foreach (var task in completedTasks)
            {
                // Responses with an error status or a body that is not XML are skipped.
                if (task == null || !task.IsSuccessStatusCode)
                {
                    continue;
                }
                
                var capabilityXml = new XmlDocument { XmlResolver = null };
                try
                {
                    capabilityXml.Load(await task.Content.ReadAsStreamAsync());
                }
                catch (XmlException)
                {
                    Logger.ZLogWarning($"Failed to parse capabilities xml for service {_definition.ServiceName}");
                    continue;
                }
                var layers = GetTextureLayersFromXml(capabilityXml, _tokenKeyFormat, _definition);
                definitions.UnionWith(layers);
            }

            return definitions;
        }

        /// <summary>
        /// Builds a CSW 2.0.2 GetRecords body asking for full mc:MCRasterRecord entries whose
        /// mc:type equals RECORD_RASTER. Paging uses startPosition, which is 1-based in CSW, and
        /// maxRecords; the one caller asks for records 1 through 9999 in a single page.
        /// </summary>
        private static string CreatePostRequestXml(int startPosition, int maxRecords)
        {
            var csw = (XNamespace) @"http://www.opengis.net/cat/csw/2.0.2";
            var ogc = (XNamespace) @"http://www.opengis.net/ogc";

            var rootElement = new XElement(csw + "GetRecords",
                new XAttribute("outputFormat", "application/xml"),
                new XAttribute("outputSchema", "http://schema.mapcolonies.com/raster"),
                new XAttribute("service", "CSW"),
                new XAttribute("version", "2.0.2"),
                new XAttribute("startPosition", startPosition.ToString()),
                new XAttribute("maxRecords", maxRecords.ToString()),
                new XAttribute(XNamespace.Xmlns + "mc", "http://schema.mapcolonies.com/raster"),
                new XAttribute(XNamespace.Xmlns + "csw", "http://www.opengis.net/cat/csw/2.0.2"),
                new XAttribute(XNamespace.Xmlns + "ogc", "http://www.opengis.net/ogc")
            );

            var queryElement = new XElement(csw + "Query",
                new XAttribute("typeNames", "mc:MCRasterRecord")
            );
            rootElement.Add(queryElement);

            var customElement = new XElement(csw + "ElementSetName", "full");
            queryElement.Add(customElement);

            var constraintElement = new XElement(csw + "Constraint",
                new XAttribute("version", "1.1.0")
            );
            queryElement.Add(constraintElement);

            var filterElement = new XElement(ogc + "Filter");
            constraintElement.Add(filterElement);

            var equalFlag = new XElement(ogc + "PropertyIsEqualTo",
                new XElement(ogc + "PropertyName", "mc:type"), new XElement(ogc + "Literal", "RECORD_RASTER"));
            filterElement.Add(equalFlag);

            var xmlDoc = new XDocument(rootElement);
            return xmlDoc.ToString();
        }

        private static HashSet<string> ParseResponseRasterRecords(XmlDocument document, string tokenApiFormat)
        {
            HashSet<string> urls = new HashSet<string>();

            foreach (XmlNode documentElement in document.GetElementsByTagName("mc:MCRasterRecord"))
            {
                foreach (XmlNode childNode in documentElement.ChildNodes)
                {
                    if (childNode.Name != "mc:links")
                    {
                        continue;
                    }

                    var attributes = childNode.Attributes;
                    if (attributes == null)
                    {
                        continue;
                    }

                    if (!attributes.Cast<XmlAttribute>().Any(attrib => attrib.Name == "scheme" && attrib.Value == "WMTS"))
                    {
                        continue;
                    }

                    urls.Add($"{childNode.InnerText}?{tokenApiFormat}");
                }
            }

            return urls;
        }

        /// <summary>
        /// Makes one definition per Layer element of a WMTS capabilities document. ServiceName
        /// comes from its ows:Title child and UriTemplate from the template attribute of its
        /// ResourceURL children, and the defaults stay when either is missing. When several
        /// ResourceURL templates are present, the last one read wins.
        /// </summary>
        private static HashSet<TextureLayerDefinition> GetTextureLayersFromXml(
            XmlDocument document, string tokenApiFormat, TextureLayerCatalogDefinition definition)
        {
            HashSet<TextureLayerDefinition> layers = new HashSet<TextureLayerDefinition>();

            foreach (XmlNode documentElement in document.GetElementsByTagName("Layer"))
            {
                var layerDef = new TextureLayerDefinition()
                {
                    ServiceName = "UnknownName",
                    UriTemplate = "{+AssetUrl}/BaseMap/TextureTiles/{z}/{y}/{x}.jpg",
                    ValidationURI = "",
                    ValidationResponse = "",
                    ApiKey = definition.ApiKey,
                    Provider = definition.LayerProvider,
                    Type = ServiceProvider.ServiceType.TextureLayer
                };
                
                foreach (XmlNode childNode in documentElement.ChildNodes)
                {
                    if (childNode.Name == "ows:Title")
                    {
                        layerDef.ServiceName = childNode.InnerText;
                    }

                    if (childNode.Name != "ResourceURL")
                    {
                        continue;
                    }

                    var attributes = childNode.Attributes;
                    if (attributes == null)
                    {
                        continue;
                    }

                    foreach (XmlAttribute attrib in attributes)
                    {
                        if (attrib.Name != "template")
                        {
                            continue;
                        }

                        var template = attrib.Value;
                        // Maps the WMTS placeholders to the z/x/y names and pins the matrix set.
                        // Example: .../{TileMatrixSet}/{TileMatrix}/{TileRow}/{TileCol}.png
                        // becomes .../WorldCRS84/{z}/{y}/{x}.png, and the next line then adds
                        // ?token={ApiKey} with the default format.
                        layerDef.UriTemplate = template.Replace("{TileMatrixSet}", "WorldCRS84")
                            .Replace("{TileMatrix}", "{z}")
                            .Replace("{TileCol}", "{x}")
                            .Replace("{TileRow}", "{y}");
                        layerDef.UriTemplate = $"{layerDef.UriTemplate}?{tokenApiFormat}";
                    }
                }

                layers.Add(layerDef);
            }

            return layers;
        }

        /// <summary>
        /// Logger created on first use and shared by all instances.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<MapColoniesTextureCatalogProvider>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType
            .SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at SubsystemRegistration when play starts. If a logger was already made, the
            // lazy is replaced so the next use asks ZLog again, since static fields can survive
            // between play sessions when Unity's domain reload is disabled.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<MapColoniesTextureCatalogProvider>());
        }
    }
}
