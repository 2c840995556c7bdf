namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// Marks a data provider that a service picks from its definition's provider enum (tile,
    /// feature, catalog, data-store and places-search providers).
    /// </summary>
    public interface IServiceProvider
    {
    }
}
