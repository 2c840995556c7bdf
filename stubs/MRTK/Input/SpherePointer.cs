// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.SpherePointer: the near grab pointer.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public class SpherePointer : BaseControllerPointer
    {
    }
}
