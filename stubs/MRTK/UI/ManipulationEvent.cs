// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ManipulationEvent: a UnityEvent carrying ManipulationEventData.
using System;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    [Serializable]
    public class ManipulationEvent : UnityEvent<ManipulationEventData>
    {
    }
}
