// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.RecognitionConfidenceLevel: confidence of a speech recognition.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public enum RecognitionConfidenceLevel
    {
        High = 0,
        Medium,
        Low,
        Unknown,
    }
}
