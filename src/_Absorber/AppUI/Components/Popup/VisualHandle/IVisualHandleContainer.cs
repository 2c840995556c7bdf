/*
 * Container that exposes the set of visual handles it owns; the HashSet holds each handle only
 * once.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.VisualHandle
{
    public interface IVisualHandleContainer<TVisualHandle> where TVisualHandle : VisualHandle<VisualElement>
    {
        public HashSet<TVisualHandle> OwnedHandles { get;}
    }
}
