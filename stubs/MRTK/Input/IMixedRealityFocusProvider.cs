// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityFocusProvider: which object each pointer focuses.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityFocusProvider : IMixedRealityService
    {
        IMixedRealityPointer PrimaryPointer { get; }

        GameObject GetFocusedObject(IMixedRealityPointer pointingSource);

        bool IsPointerRegistered(IMixedRealityPointer pointer);

        bool RegisterPointer(IMixedRealityPointer pointer);

        bool UnregisterPointer(IMixedRealityPointer pointer);

        void SubscribeToPrimaryPointerChanged(PrimaryPointerChangedHandler handler, bool invokeHandlerWithCurrentPointer);

        void UnsubscribeFromPrimaryPointerChanged(PrimaryPointerChangedHandler handler);
    }
}
