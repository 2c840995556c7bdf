namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Command indices of the controller sharing sub service.
    /// </summary>
    public enum ControllerSharingCommands : byte
    {
        ControllerUpdateReceived
    }
}
