// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PointerBehavior: whether a pointer type is on, off or default.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public enum PointerBehavior
    {
        Default = 0,
        AlwaysOn,
        AlwaysOff,
    }
}
