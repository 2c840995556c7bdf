namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    /// <summary>
    /// The axis of a model that points up (N: negative axis).
    /// </summary>
    public enum UpVector
    {
        X,
        Y,
        Z,
        NX,
        NY,
        NZ
    }
}
