// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.SliderEventData: a slider value change.
using Microsoft.MixedReality.Toolkit.Input;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class SliderEventData
    {
        public SliderEventData(float o, float n, IMixedRealityPointer pointer, PinchSlider slider)
        {
            OldValue = o;
            NewValue = n;
            Pointer = pointer;
            Slider = slider;
        }

        public float OldValue { get; private set; }

        public float NewValue { get; private set; }

        public PinchSlider Slider { get; private set; }

        public IMixedRealityPointer Pointer { get; set; }
    }
}
