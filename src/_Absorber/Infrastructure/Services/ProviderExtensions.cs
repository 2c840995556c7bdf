/*
 * Maps each provider enum value, together with its layer or service definition, to a new provider
 * instance through one extension method per enum. Each call creates a new object, so callers own
 * the result and repeated calls do not share state. When given a value they do not list, the
 * methods act in one of three ways: some fall back to a default provider, some return null, and
 * some throw ArgumentOutOfRangeException. Callers must handle the null and throw cases for each
 * enum on their own.
 */
using System;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Maps.Places;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.DataStore.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Services.IO;
using _Absorber.Infrastructure.Maps.GeoJson.Manager.Requesters;
using _Absorber.Infrastructure.Maps.Mapillary.PbfLoader;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers;
using _Absorber.Infrastructure.Maps.Services.Tiles.Layers;
using _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture.CatalogProviders;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers;
using _Absorber.Core.Services.DataStore.Impl;

namespace _Absorber.Infrastructure.Services
{
        
    /// <summary>
    /// Static factory; holds no state between calls.
    /// </summary>
    public static class ProviderExtensions
    {
        /// <summary>
        /// Any value not listed, including values cast from integers, falls back to the local-file
        /// elevation provider.
        /// </summary>
        public static IElevationTileProvider GetProvider(this ElevationProvider provider, ElevationLayerDefinition definition) =>
            provider switch
            {
                ElevationProvider.Empty => new EmptyTerrainElevationTileProvider(definition),
                ElevationProvider.LocalFile => new LocalFileElevationTileProvider(definition),
                ElevationProvider.WebMercator => new WebMercatorElevationTileProvider(definition),
                ElevationProvider.MapColonies => new MapColoniesElevationTileProvider(definition),
                ElevationProvider.Terrarium => new TerrariumElevationProvider(definition),
                ElevationProvider.Google => new GoogleElevationTileProvider(definition),
                ElevationProvider.MapBox => new MapBoxElevationTileProvider(definition),
                ElevationProvider.Terrain => new GeographicTerrainElevationTileProvider(definition),
                ElevationProvider.GeoserverWcs => new WcsTiffElevationTileProvider(definition),
                ElevationProvider.GeoserverWms => new WmsTiffElevationTileProvider(definition),
                _ => new LocalFileElevationTileProvider(definition)
            };

        /// <summary>
        /// The Empty and LocalFile providers are built without the definition. Unlisted values also
        /// fall back to a local-file provider that receives no definition.
        /// </summary>
        public static ITextureTileProvider GetProvider(this TextureProvider provider, TextureLayerDefinition definition) =>
            provider switch
            {
                TextureProvider.Empty => new EmptyTextureTileProvider(),
                TextureProvider.LocalFile => new LocalFileTextureTileProvider(),
                TextureProvider.WebMercator => new WebMercatorTextureTileProvider(definition),
                TextureProvider.Google => new GoogleTextureTileProvider(definition),
                TextureProvider.Geographic => new GeographicTextureTileProvider(definition),
                _ => new LocalFileTextureTileProvider()
            };

        /// <summary>
        /// Only Mapillary and StreetLabels are supported; any other value throws instead of falling
        /// back.
        /// </summary>
        public static IFeatureRequester GetProvider(this OverlayLayerProvider provider, OverlayLayerDefinition definition) =>
            provider switch
            {
                OverlayLayerProvider.Mapillary => new MapillaryPbfLoader(definition),
                OverlayLayerProvider.StreetLabels => new OsmFeatureRequester(definition),
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };

        /// <summary>
        /// None and any unlisted value both return null, so a catalog provider exists only for
        /// MapColonies and callers must check for null.
        /// </summary>
        public static ITextureCatalogProvider GetProvider(this TextureCatalogProvider provider, TextureLayerCatalogDefinition definition) =>
            provider switch
            {
                TextureCatalogProvider.None => null,
                TextureCatalogProvider.MapColonies => new MapColoniesTextureCatalogProvider(definition),
                _ => null
            };

        /// <summary>
        /// Covers only tiled model sources; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public static IModelTileProvider GetProvider(this ModelTileProvider provider, ModelTileLayerDefinition definition) =>
            provider switch
            {
                ModelTileProvider.Manifest => new ManifestModelTileProvider(definition),
                ModelTileProvider.WebServer => new DefaultWebServerModelTileProvider(definition),
                ModelTileProvider.MapColonies => new MapColoniesModelTileProvider(definition),
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };
        
        /// <summary>
        /// Single-model layers use the same IModelTileProvider interface as tiled ones; unlisted
        /// values throw.
        /// </summary>
        public static IModelTileProvider GetProvider(this SingleModelProvider provider, SingleModelLayerDefinition definition) =>
            provider switch
            {
                SingleModelProvider.GoogleEarth => new GoogleEarthModelTileProvider(definition),
                SingleModelProvider.CesiumAsset => new CesiumOsmModelTileProvider(definition),
                SingleModelProvider.Url => new UrlSingleModelTileProvider(definition),
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };

        /// <summary>
        /// None yields null. The SQLite provider is created without the definition.
        /// </summary>
        public static IDataStoreProvider GetProvider(this DataStoreProvider provider, DataStoreDefinition definition) =>
            provider switch
            {
                DataStoreProvider.None => null,
                DataStoreProvider.SQLite => new SQLiteDataStoreProvider(),
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };

        /// <summary>
        /// Manifest, GeoServer and Url each get their own provider and None yields null; any other
        /// value throws.
        /// </summary>
        public static IExternalVectorLayerProvider GetProvider(this ExternalVectorLayerProvider provider, ExternalVectorLayerDefinition definition) =>
            provider switch
            {
                ExternalVectorLayerProvider.Manifest => new ExternalVectorLayerManifestProvider(definition),
                ExternalVectorLayerProvider.None => null,
                ExternalVectorLayerProvider.GeoServer => new ExternalVectorLayerGeoServerProvider(definition),
                ExternalVectorLayerProvider.Url => new ExternalVectorLayerUrlProvider(definition),
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };
        
        /// <summary>
        /// Both listed values return null, so callers always receive null or an exception from this
        /// method.
        /// </summary>
        public static IExternalSaveProvider GetProvider(this ExternalSaveProvider provider, ExternalVectorLayerDefinition definition) =>
            provider switch
            {
                ExternalSaveProvider.None => null,
                ExternalSaveProvider.Url => null,
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };
        /// <summary>
        /// None and ExternalUrl both return null here, and any other value throws, so callers must
        /// always expect null.
        /// </summary>
        public static IPlacesSearchProvider GetProvider(this PlacesSearchProvider provider, PlacesSearchDefinition definition) =>
            provider switch
            {
                PlacesSearchProvider.None => null,
                PlacesSearchProvider.ExternalUrl => null,
                _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null)
            };

        
    }
}
