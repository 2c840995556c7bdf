// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PointerUnityEvent: an inspector event carrying pointer event data.
using System;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [Serializable]
    public class PointerUnityEvent : UnityEvent<MixedRealityPointerEventData> { }
}
