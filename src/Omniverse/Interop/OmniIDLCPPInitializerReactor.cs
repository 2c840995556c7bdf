namespace Omniverse.Interop
{
    /// <summary>
    /// The client library's reactor, handed out by omniClientGetReactor. Opaque: managed code only
    /// holds a pointer to it and never reads its fields.
    /// </summary>
    public partial struct OmniIDLCPPInitializerReactor
    {
    }
}
