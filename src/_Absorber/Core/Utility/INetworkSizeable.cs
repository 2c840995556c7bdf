namespace _Absorber.Core.Utility
{
    /// <summary>
    /// A network struct that can tell how many bytes it writes, so a sender can size its buffer
    /// or split a batch before serializing.
    /// </summary>
    public interface INetworkSizeable
    {
        int SizeOf();
    }
}
