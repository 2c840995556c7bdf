/*
 * Popup that nests the caller's element inside a resizable panel with all eight edge and corner
 * hitboxes enabled, at a fixed position. The panel becomes the popup's visual element, so dragging
 * moves the whole panel. Maximize requests go to the panel, and its changes come back through
 * MaximizedStateChanged. Dispose unhooks that handler, disposes the panel and drops subscribers.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Popup.Abstract;
using _Absorber.AppUI.Components.Layout.ResizablePanel;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Views
{
    public class ResizableElementPopup : ElementPopup, IDisposable
    {
        private ResizablePanel ResizablePanel { get; }

        public event Action<bool> MaximizedStateChanged;

        public ResizableElementPopup(
            VisualElement element,
            IUlinkController controller = null,
            bool isDraggable = false
        )
            : base(
                new ResizablePanel
                {
                    TopLeftHitbox = true,
                    TopCenterHitbox = true,
                    TopRightHitbox = true,
                    LeftHitbox = true,
                    RightHitbox = true,
                    BottomLeftHitbox = true,
                    BottomCenterHitbox = true,
                    BottomRightHitbox = true
                },
                controller,
                isDraggable
            )
        {
            // The base constructor was given the new panel. This check recovers it with its
            // concrete type so the content can be nested inside it.
            if (VisualElement is ResizablePanel resizablePanel)
            {
                ResizablePanel = resizablePanel;
                ResizablePanel.AddChildren(element);
                element.AddClass(Style_Popup.Resizable);
                ResizablePanel.MaximizedChanged += PanelMaximizedStateChanged;
            }

            // Replaces the default position set by the base class.
            Position = PopupPosition.Fixed;
        }

        /// <summary>
        /// Does nothing when no panel was captured.
        /// </summary>
        public void SetMaximized(bool maximized) { ResizablePanel?.SetMaximized(maximized); }

        private void PanelMaximizedStateChanged(bool maximized) { MaximizedStateChanged?.Invoke(maximized); }

        public void Dispose()
        {
            if (ResizablePanel != null)
            {
                ResizablePanel.MaximizedChanged -= PanelMaximizedStateChanged;
                ResizablePanel.Dispose();
            }

            MaximizedStateChanged = null;
        }
    }
}
