namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    /// <summary>
    /// What a locatable camera's unified video window shows. None (also its fresh Default) means
    /// no view has been chosen yet.
    /// </summary>
    public enum UnifiedVideoStates
    {
        None = 0,
        Default = None,
        LiveVideo,
        FirstPerson,
        ThirdPerson,
        Projection
    }
}
