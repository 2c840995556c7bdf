namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// The multi-user mode: off, local network (LAN) or cloud (Photon).
    /// </summary>
    public enum MultiUserMode
    {
        Uninitialized,
        Off,
        Local,
        Cloud,
        SharedClient,
    }
}
