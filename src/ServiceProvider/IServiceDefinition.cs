namespace ServiceProvider
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceProvider", "1.0")]
    public enum ServiceType
    {
        ElevationLayer,
        ModelLayer,
        SingleModelLayer,
        TextureLayer,
        DataStore,
        ActiveVectorLayer,
        ExternalVectorLayer,
        StaticVectorLayer,
        TextureLayerCatalog,
        OverlayLayer,
        StreetView,
        PlacesSearch,
        RssFeed,
    }
}

public interface IServiceDefinition
{
    ServiceProvider.ServiceType Type {get; set;}
    string ServiceName {get; set;}
}
