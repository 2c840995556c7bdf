namespace _Absorber.Core.Services.Abstract
{
    /// <summary>
    /// Life-cycle and request state a service reports through IService.StateChanged.
    /// </summary>
    public enum ServiceState
    {
        Idle,
        Initialized,
        Ready,
        Running,
        ServiceIsRunning,
        Active,
        Enabled,
        Stopped,
        Offline,
        Unavailable,
        RequestSuccess,
        AuthorizationRequired,
        NotAuthorized,
        Unauthorized,
        ConfigError,
        InternalError,
        Error
    }
}
