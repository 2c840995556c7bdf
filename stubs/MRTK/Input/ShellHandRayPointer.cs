// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.ShellHandRayPointer: the articulated hand's far ray pointer.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public class ShellHandRayPointer : LinePointer
    {
    }
}
