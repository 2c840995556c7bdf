// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.InputEventData<T>: input event carrying typed data.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class InputEventData<T> : InputEventData
    {
        public InputEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public T InputData { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, Handedness handedness, MixedRealityInputAction inputAction, T data)
        {
            Initialize(inputSource, handedness, inputAction);
            InputData = data;
        }
    }
}
