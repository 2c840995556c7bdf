/*
 * Bandwidth options: Default is 0 and WithDepthBuffer is 1.
 */
namespace CalriNia.VeldeLin.Definitions.PlatformProvider
{
    public enum BandwidthType
    {
        Default,
        WithDepthBuffer
    }
}
