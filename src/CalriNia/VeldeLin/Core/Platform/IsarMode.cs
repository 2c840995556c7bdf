namespace CalriNia.VeldeLin.Core.Platform
{
    /// <summary>
    /// The ISAR mode of a device. None when the device is not streamed with ISAR.
    /// </summary>
    public enum IsarMode
    {
        None
    }
}
