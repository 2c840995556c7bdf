// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputActionHandler: receives input action start/end.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputActionHandler : IMixedRealityBaseInputHandler
    {
        void OnActionStarted(BaseInputEventData eventData);

        void OnActionEnded(BaseInputEventData eventData);
    }
}
