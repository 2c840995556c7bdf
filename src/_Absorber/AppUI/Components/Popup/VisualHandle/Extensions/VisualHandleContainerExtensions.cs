/*
 * Tracks the handles a container owns. AttachHandle records a handle and drops it again when the
 * handle's OnClosed fires. ForceCloseHandles disposes every recorded handle and then empties the
 * collection.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.VisualHandle.Extensions {

    public static class VisualHandleContainerExtensions {

        public static void ForceCloseHandles<TVisualHandle>(this IVisualHandleContainer<TVisualHandle> owner)
            where TVisualHandle : VisualHandle<VisualElement> {
            // Iterates over a copy because disposing a handle can raise OnClosed, which removes it
            // from OwnedHandles during the loop.
            foreach (TVisualHandle handle in new HashSet<TVisualHandle>(owner.OwnedHandles)) {
                handle.Dispose();
            }

            // Clears any handles that Dispose did not close, since those never raise OnClosed.
            owner.OwnedHandles.Clear();
        }

        public static void AttachHandle<TVisualHandle, TVisualRoot>(this IVisualHandleContainer<TVisualHandle> owner,
            VisualHandle<TVisualRoot> handle) where TVisualHandle : VisualHandle<VisualElement> where TVisualRoot : VisualElement {
            // Handles that are not a TVisualHandle are ignored without being recorded.
            if (handle is not TVisualHandle castHandle) {
                return;
            }

            owner.OwnedHandles.Add(castHandle);
            handle.OnClosed += (_, _) => { owner.OwnedHandles.Remove(castHandle); };
        }
    }
}
