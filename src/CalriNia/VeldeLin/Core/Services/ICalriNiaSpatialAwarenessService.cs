namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// The spatial awareness service. It registers the bar-code and image tracking sub services.
    /// </summary>
    public interface ICalriNiaSpatialAwarenessService : IVeldeLinService
    {
    }
}
