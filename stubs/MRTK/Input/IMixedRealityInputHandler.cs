// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputHandler: receives digital input down/up.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputHandler : IMixedRealityBaseInputHandler
    {
        void OnInputUp(InputEventData eventData);

        void OnInputDown(InputEventData eventData);
    }
}
