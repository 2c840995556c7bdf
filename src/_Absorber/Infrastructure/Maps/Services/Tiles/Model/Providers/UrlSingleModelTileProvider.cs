/*
 * Builds tile URLs for a single-model layer from an external URL definition. The formatter takes
 * the definition's URI template and API key, and a missing key becomes an empty string.
 */
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Core.HttpClient.DnsClient;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers
{
    public class UrlSingleModelTileProvider : SingleModelTileProviderBase
    {
        public UrlSingleModelTileProvider(SingleModelLayerDefinition definition) : base(definition)
        {

        }

        protected override DefaultUrlTemplateFormatter BuildFormatter(SingleModelLayerDefinition definition)
        {
            // Both casts throw InvalidCastException unless the definition passed to the base
            // constructor is an ExternalUrlDefinition.
            return new DefaultUrlTemplateFormatter(((ExternalUrlDefinition)definition).UriTemplate, ((ExternalUrlDefinition)definition).ApiKey ?? "");
        }
    }
}
