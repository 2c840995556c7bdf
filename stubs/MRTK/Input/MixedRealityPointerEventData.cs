// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityPointerEventData: a pointer event.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class MixedRealityPointerEventData : InputEventData
    {
        public MixedRealityPointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityPointer Pointer { get; private set; }

        public int Count { get; private set; }

        public void Initialize(IMixedRealityPointer pointer, MixedRealityInputAction inputAction,
            Handedness handedness = Handedness.None, IMixedRealityInputSource inputSource = null, int count = 0)
        {
            // A null pointer with no input source gives a null source here, unlike MRTK, which
            // throws.
            Initialize(inputSource ?? pointer?.InputSourceParent, handedness, inputAction);
            Pointer = pointer;
            Count = count;
        }
    }
}
