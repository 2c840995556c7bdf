/*
 * Hosts notification visuals inside a UI element linked by the Ulink controller interface.
 * OnSerialize stores the root element and puts this controller in its userData, which lets
 * GetParentNotificationContainer find the controller from any descendant. Bind adds an inner
 * container that does not take pointer picks itself. Unbind force-closes every handle and tears
 * that container down. Handles from CreateHandle are attached to OwnedHandles. Their open and
 * close events add the visual to the inner container and remove it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Components.Popup.VisualHandle;
using _Absorber.AppUI.Components.Popup.VisualHandle.Extensions;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Components.Popup.NotificationContainer {
    [AbsLog()]
    [UsedImplicitly]
    public class NotificationContainer : IUlinkController, IVisualHandleContainer<NotificationHandle<VisualElement>> {
        private VisualElement _controllerRoot;
        private VisualElement _notificationContainer;
        
        /// <summary>
        /// The logger is created lazily, on first log call, through ZLog.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NotificationContainer>());
        private static ILogger Logger  => _loggerLazy.Value;
        /// <summary>
        /// Runs at Unity's SubsystemRegistration stage. If a logger was already created, the Lazy
        /// is replaced so the next use gets a new logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() {
            if(_loggerLazy.IsValueCreated) {
                _loggerLazy = new(() => ZLog.GetLogger<NotificationContainer>());
            }
        }
        
        /// <summary>
        /// No setter and no assignment here, so this always reads false.
        /// </summary>
        public bool RuntimeOnly { get; }

        public void OnSerialize(VisualElement element) {
            _controllerRoot      = element;
            _controllerRoot.userData = this;
        }

        /// <summary>
        /// Does nothing if OnSerialize has not supplied a root. PickingMode.Ignore means the inner
        /// container itself does not take pointer events, though its children still can.
        /// </summary>
        public void Bind() {
            _controllerRoot?
                .AddClass(Style_NotificationContainer.NotificationContainerRoot)
                .AddChildren(
                    _notificationContainer = new VisualElement()
                        .AddClass(Style_NotificationContainer.NotificationContainer)
                        .SetPickingMode(PickingMode.Ignore)
                );
        }

        /// <summary>
        /// Handles are closed first so their close callbacks can still find the inner container and
        /// remove their visuals. Only after that is the container detached, cleared and dropped.
        /// </summary>
        public void Unbind() {
            this.ForceCloseHandles();
            _controllerRoot?.RemoveClass(Style_NotificationContainer.NotificationContainerRoot);

            if (_controllerRoot?.Contains(_notificationContainer) ?? false)
                _controllerRoot.Remove(_notificationContainer);
            _notificationContainer?.Clear();
            
            _notificationContainer = null;
        }
        
        public HashSet<NotificationHandle<VisualElement>> OwnedHandles { get; } = new();

        /// <summary>
        /// Returns null only when no root element has been serialized. The new handle is hooked to
        /// the open and close callbacks before it is attached.
        /// </summary>
        public NotificationHandle<TNotificationRoot> CreateHandle<TNotificationRoot>(TNotificationRoot notificationRoot) where TNotificationRoot : VisualElement {
            if (_controllerRoot == null) {
                Logger.ZLogInformation($"Attempted to open popup, but popup container is not linked to an existing Visual Element");
                return null;
            }

            var newHandle = new NotificationHandle<TNotificationRoot> {
                HandleVisual = notificationRoot
            };
            newHandle.OnOpened += OnHandleOpened;
            newHandle.OnClosed += OnHandleClosed;
            
            this.AttachHandle(newHandle);
            return newHandle;
        }

        private void OnHandleOpened<TNotificationRoot>(VisualHandle<TNotificationRoot> handle)
            where TNotificationRoot: VisualElement
        {
            // If Bind has not run or Unbind has cleared the container, the visual is not added
            // anywhere.
            _notificationContainer?.AddChild(handle.HandleVisual);
        }

        private void OnHandleClosed<TNotificationRoot>(VisualHandle<TNotificationRoot> handle, bool forceClosed)
            where TNotificationRoot: VisualElement
        {
            // A visual is removed only while it is still a direct child of this container. A
            // visual that was moved elsewhere is left alone.
            if (_notificationContainer != null && handle.HandleVisual.parent == _notificationContainer) {
                _notificationContainer.Remove(handle.HandleVisual);
            }
        }
        
        /// <summary>
        /// The search starts at the element's parent, so the element itself is never checked. The
        /// nearest ancestor whose userData is a NotificationContainer wins. Null means none was
        /// found.
        /// </summary>
        public static NotificationContainer GetParentNotificationContainer(VisualElement element) {
            var parent = element.parent;
            while (parent != null) {
                if (parent is { userData: NotificationContainer container }) {
                    return container;
                }

                parent = parent.parent;
            }

            return null;
        }
    }
}
