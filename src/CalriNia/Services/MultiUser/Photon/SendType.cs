namespace CalriNia.Services.MultiUser.Photon
{
    /// <summary>
    /// How a message is sent over Photon.
    /// </summary>
    public enum SendType
    {
        Reliable,
        Unreliable
    }
}
