// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealitySpeechHandler: receives recognized speech keywords.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealitySpeechHandler : IMixedRealityBaseInputHandler
    {
        void OnSpeechKeywordRecognized(SpeechEventData eventData);
    }
}
