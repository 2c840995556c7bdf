// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.InputEventData: digital input event with handedness.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class InputEventData : BaseInputEventData
    {
        public InputEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Handedness Handedness { get; private set; } = Handedness.None;

        public void Initialize(IMixedRealityInputSource inputSource, Handedness handedness, MixedRealityInputAction inputAction)
        {
            BaseInitialize(inputSource, inputAction);
            Handedness = handedness;
        }
    }
}
