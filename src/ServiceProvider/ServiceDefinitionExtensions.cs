using System;
using _Absorber.Core.Services.Definition;

namespace ServiceProvider
{
    // ===================================================================
    // THIS IS AN AUTO-GENERATED FILE.
    // DO NOT MODIFY IT MANUALLY. YOUR CHANGES WILL BE OVERWRITTEN.
    // The generator runs automatically during the build process.
    // ===================================================================
    [System.CodeDom.Compiler.GeneratedCode("ServiceProvider", "1.0")]
    public static class ServiceDefinitionExtensions
    {
        /// <summary>
        /// Gets the corresponding IServiceDefinition instance for a given ServiceType.
        /// </summary>
        /// <param name="type">The service type enum value.</param>
        /// <returns>An IServiceDefinition instance.</returns>
        public static IServiceDefinition GetDefinition(this ServiceType type)
        {
            return type switch
            {
                ServiceType.ElevationLayer         => new ElevationLayerDefinition(),
                ServiceType.ModelLayer             => new ModelTileLayerDefinition(),
                ServiceType.SingleModelLayer       => new SingleModelLayerDefinition(),
                ServiceType.TextureLayer           => new TextureLayerDefinition(),
                ServiceType.DataStore              => new DataStoreDefinition(),
                ServiceType.ActiveVectorLayer      => new ActiveVectorLayerDefinition(),
                ServiceType.ExternalVectorLayer    => new ExternalVectorLayerDefinition(),
                ServiceType.StaticVectorLayer      => new StaticVectorLayerDefinition(),
                ServiceType.TextureLayerCatalog    => new TextureLayerCatalogDefinition(),
                ServiceType.OverlayLayer           => new OverlayLayerDefinition(),
                ServiceType.StreetView             => new StreetViewDefinition(),
                ServiceType.PlacesSearch           => new PlacesSearchDefinition(),
                ServiceType.RssFeed                => new RssFeedDefinition(),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Failed to find result for ServiceDefinition, did you forget to add this to ServiceDefinitionExtensions?")
            };
        }
    }
}
