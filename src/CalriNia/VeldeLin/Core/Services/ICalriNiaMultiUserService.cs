namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// The multi-user service (local network and cloud sessions). CalnoDex registers it under this
    /// interface; callers cast it to the MultiUserService class for its API.
    /// </summary>
    public interface ICalriNiaMultiUserService : IVeldeLinService
    {
    }
}
