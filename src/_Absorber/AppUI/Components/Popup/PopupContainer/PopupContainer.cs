/*
 * Turns a host VisualElement into a layer that shows popups. OnSerialize links the root and stores
 * this container in the root's userData, so GetParentPopupContainer can find it from any
 * descendant. Bind then adds a popup layer, and every handle from CreateHandle adds its visual to
 * that layer when opened and removes it when closed. Call OnSerialize and then Bind before
 * CreateHandle. Before Bind, Bounds is an empty Rect and OnHandleOpened adds nothing, because
 * _popupLayer is still null. Unbind closes the handles and removes the layer.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.AppUI.Components.Popup.VisualHandle;
using _Absorber.AppUI.Components.Popup.VisualHandle.Extensions;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using Ulink.Runtime;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;
using System.Collections.Generic;
using Doozy.Runtime.UIElements.Extensions;
using System;
using ZLogger;
// ReSharper disable ExplicitCallerInfoArgument

namespace _Absorber.AppUI.Components.Popup.PopupContainer
{
    [AbsLog]
    public partial class PopupContainer :
        IUlinkController,
        IVisualHandleContainer<PopupHandle<VisualElement>>
    {
        #region Fields

        private VisualElement _controllerRoot;
        private VisualElement _popupLayer;

        #endregion

        #region Properties

        /// <summary>
        /// CreateHandle passes only handles created without isChildPopup to AttachHandle.
        /// </summary>
        public HashSet<PopupHandle<VisualElement>> OwnedHandles { get; } = new();
        
        public bool RuntimeOnly { get; }
        
        public IPanel Panel 
            => _controllerRoot?.panel;

        /// <summary>
        /// Before Bind and after Unbind, _popupLayer is null, so this is an empty Rect (zero size).
        /// </summary>
        public Rect Bounds 
            => _popupLayer?.layout ?? new Rect();
        
        #endregion
        
        #region Serialization

        public void OnSerialize(VisualElement element)
        {
            _controllerRoot = element;
            _controllerRoot.userData = this; // The root will know about the popup container
        }

        public void Bind()
        {
            if (_controllerRoot == null) 
                return;

            // The layer ignores picking, so pointer events over its empty area go to the elements
            // beneath it, and only the popup visuals inside it can be hit.
            _controllerRoot
                .AddClass(Style_PopupContainer.PopupContainerRoot)
                .AddChildren(
                    _popupLayer = new VisualElement()
                        .AddClass(Style_PopupContainer.PopupLayer)
                        .SetPickingMode(PickingMode.Ignore)
                );
        }

        public void Unbind()
        {
            // This runs while _popupLayer is still set, so any close callback that reaches
            // OnHandleClosed can still detach its visual from the layer.
            this.ForceCloseHandles();
            
            _controllerRoot?
                .RemoveClass(Style_PopupContainer.PopupContainerRoot);
            
            // VisualElement.Remove throws for an element that is not a child, so Contains is
            // checked first; it is false when the layer was never created.
            if (_controllerRoot?.Contains(_popupLayer) ?? false)
                _controllerRoot.Remove(_popupLayer);
            
            _popupLayer?.Clear();
            _popupLayer = null;
        }
        
        #endregion 
        
        public PopupHandle<TPopupRoot> CreateHandle<TPopupRoot>(
            TPopupRoot popupRoot,
            bool isChildPopup = false) where TPopupRoot : VisualElement
        {
            if (_controllerRoot == null)
            {
                Logger.ZLogInformation($"Attempted to open popup, but popup container is not linked to an existing Visual Element");
                return null;
            }

            // ContainerBounds is read once here, so it holds the layer size at creation time and
            // does not follow later resize.
            var handle = new PopupHandle<TPopupRoot>
            {
                HandleVisual = popupRoot,
                ContainerBounds = Bounds
            };

            handle.OnOpened += OnHandleOpened;
            handle.OnClosed += OnHandleClosed;
            
            // A child popup is not attached to this container, but its open and close events are
            // still wired above, so its visual still goes into this container's layer.
            if (!isChildPopup)
                this.AttachHandle(handle);

            return handle;
        }

        private void OnHandleOpened<TPopupRoot>(VisualHandle<TPopupRoot> handle) 
            where TPopupRoot : VisualElement
        {
            _popupLayer?.AddChild(handle.HandleVisual);
        }

        private void OnHandleClosed<TPopupRoot>(VisualHandle<TPopupRoot> handle, bool forceClosed) 
            where TPopupRoot : VisualElement
        {
            // The parent check skips visuals that were never added or were moved elsewhere, which
            // would make Remove throw.
            if (_popupLayer != null && handle.HandleVisual.parent == _popupLayer)
                _popupLayer.Remove(handle.HandleVisual);
        }

        /// <summary>
        /// The search starts at element's parent, so element itself is never matched, and the
        /// nearest ancestor whose userData is a PopupContainer wins. It returns null if there is
        /// none, and element must not be null.
        /// </summary>
        public static PopupContainer GetParentPopupContainer(VisualElement element)
        {
            for (var parent = element.parent; parent != null; parent = parent.parent)
            {
                if (parent is not null)
                {
                    var popupContainer = parent.userData as PopupContainer;
                    if (popupContainer != null) return popupContainer;
                }
            }

            return null;
        }
    }
}
