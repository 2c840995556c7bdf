// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.FocusProvider: keeps registered pointers and their focus; no raycasting.
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class FocusProvider : BaseService, IMixedRealityFocusProvider
    {
        private readonly List<IMixedRealityPointer> pointers = new List<IMixedRealityPointer>();
        private readonly Dictionary<IMixedRealityPointer, GameObject> focused = new Dictionary<IMixedRealityPointer, GameObject>();
        private IMixedRealityPointer primaryPointer;
        private PrimaryPointerChangedHandler primaryPointerChanged;

        public FocusProvider(IMixedRealityInputSystem inputSystem)
        {
            InputSystem = inputSystem;
            Name = "Focus Provider";
        }

        private IMixedRealityInputSystem InputSystem { get; }

        public IMixedRealityPointer PrimaryPointer => primaryPointer;

        public GameObject GetFocusedObject(IMixedRealityPointer pointingSource)
        {
            if (pointingSource == null)
            {
                return null;
            }

            if (pointingSource.Result?.CurrentPointerTarget != null)
            {
                return pointingSource.Result.CurrentPointerTarget;
            }

            return focused.TryGetValue(pointingSource, out GameObject target) ? target : null;
        }

        public bool IsPointerRegistered(IMixedRealityPointer pointer) => pointer != null && pointers.Contains(pointer);

        public bool RegisterPointer(IMixedRealityPointer pointer)
        {
            if (pointer == null || pointers.Contains(pointer))
            {
                return false;
            }

            pointers.Add(pointer);
            // The first pointer registered becomes primary, and on unregistering the first one
            // left takes over; MRTK picks its primary pointer with a primary-pointer selector as
            // pointers become active.
            if (primaryPointer == null)
            {
                SetPrimaryPointer(pointer);
            }

            return true;
        }

        public bool UnregisterPointer(IMixedRealityPointer pointer)
        {
            if (pointer == null || !pointers.Remove(pointer))
            {
                return false;
            }

            SetFocus(pointer, null);
            focused.Remove(pointer);
            if (primaryPointer == pointer)
            {
                SetPrimaryPointer(pointers.Count > 0 ? pointers[0] : null);
            }

            return true;
        }

        /// <summary>Moves a pointer's focus to a new object and raises the focus events (the host decides what a pointer hits).</summary>
        public void SetFocus(IMixedRealityPointer pointer, GameObject newFocusedObject)
        {
            if (pointer == null)
            {
                return;
            }

            GameObject oldFocusedObject = GetFocusedObject(pointer);
            if (oldFocusedObject == newFocusedObject)
            {
                return;
            }

            InputSystem?.RaisePreFocusChanged(pointer, oldFocusedObject, newFocusedObject);
            focused[pointer] = newFocusedObject;
            if (pointer.Result is PointerResult result)
            {
                result.PreviousPointerTarget = oldFocusedObject;
                result.CurrentPointerTarget = newFocusedObject;
            }

            if (oldFocusedObject != null)
            {
                InputSystem?.RaiseFocusExit(pointer, oldFocusedObject);
            }

            if (newFocusedObject != null)
            {
                InputSystem?.RaiseFocusEnter(pointer, newFocusedObject);
            }

            InputSystem?.RaiseFocusChanged(pointer, oldFocusedObject, newFocusedObject);
        }

        public void SetPrimaryPointer(IMixedRealityPointer pointer)
        {
            if (primaryPointer == pointer)
            {
                return;
            }

            IMixedRealityPointer old = primaryPointer;
            primaryPointer = pointer;
            primaryPointerChanged?.Invoke(old, pointer);
        }

        public void SubscribeToPrimaryPointerChanged(PrimaryPointerChangedHandler handler, bool invokeHandlerWithCurrentPointer)
        {
            if (handler == null)
            {
                return;
            }

            primaryPointerChanged += handler;
            if (invokeHandlerWithCurrentPointer)
            {
                handler(null, primaryPointer);
            }
        }

        public void UnsubscribeFromPrimaryPointerChanged(PrimaryPointerChangedHandler handler)
        {
            primaryPointerChanged -= handler;
        }
    }
}
