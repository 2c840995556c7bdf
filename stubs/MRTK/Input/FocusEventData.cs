// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.FocusEventData: a pointer's focus moved between objects.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class FocusEventData : BaseEventData
    {
        public FocusEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityPointer Pointer { get; private set; }

        public GameObject OldFocusedObject { get; private set; }

        public GameObject NewFocusedObject { get; private set; }

        public void Initialize(IMixedRealityPointer pointer)
        {
            Reset();
            Pointer = pointer;
        }

        public void Initialize(IMixedRealityPointer pointer, GameObject oldFocusedObject, GameObject newFocusedObject)
        {
            Reset();
            Pointer = pointer;
            OldFocusedObject = oldFocusedObject;
            NewFocusedObject = newFocusedObject;
        }
    }
}
