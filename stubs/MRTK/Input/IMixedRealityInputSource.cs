// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputSource: a source of input with its pointers.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputSource : IMixedRealityEventSource
    {
        IMixedRealityPointer[] Pointers { get; }

        InputSourceType SourceType { get; set; }
    }
}
