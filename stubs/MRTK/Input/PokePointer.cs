// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PokePointer: the index-finger touch pointer.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public class PokePointer : BaseControllerPointer
    {
    }
}
