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
        // One state under the names its readers use: a service that reports Ready is the running, active one (an active
        // vector layer's service is marked Enabled once its requester is made).
        Running = Ready,
        ServiceIsRunning = Ready,
        Active = Ready,
        Enabled = Ready,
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
