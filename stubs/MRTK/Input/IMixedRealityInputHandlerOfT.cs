// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputHandler<T>: receives typed input changes.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputHandler<T> : IMixedRealityBaseInputHandler
    {
        void OnInputChanged(InputEventData<T> eventData);
    }
}
