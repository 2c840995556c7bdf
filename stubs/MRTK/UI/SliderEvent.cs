// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.SliderEvent: a UnityEvent carrying SliderEventData.
using System;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    [Serializable]
    public class SliderEvent : UnityEvent<SliderEventData>
    {
    }
}
