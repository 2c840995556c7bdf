// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.LinePointer: a far ray pointer.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public class LinePointer : BaseControllerPointer
    {
    }
}
