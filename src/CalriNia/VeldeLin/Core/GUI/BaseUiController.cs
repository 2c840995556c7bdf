/*
 * Base for GUI controllers that build, track and tear down GUI element GameObjects and report each
 * open or close through events. OpenGUI and CloseGui call the overridable InitializeGUI() and
 * DestroyGui(), then raise OpenedGui or ClosedGui with whatever element those return; the base
 * versions return null. Subclasses use the GameObject overloads to add or remove each element's
 * CalriNiaGUIElement in a tracked set. SetGUIEnabled walks that set to toggle the elements that
 * still exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;

namespace CalriNia.VeldeLin.Core.GUI
{
    using UnityEngine;

#pragma warning disable CK0002
    public abstract class BaseUiController : IGuiController
#pragma warning restore CK0002
    {
        /// <summary>
        /// The actions object shared with the mediator that created this controller. OnGuiClosed()
        /// with no argument invokes its CloseGUI.
        /// </summary>
        private readonly CalriNiaGUIActions _guiActions;
        protected CalriNiaGUIActions Actions => _guiActions;

        /// <summary>
        /// Both transforms are read from the CalnoDex world service on every access.
        /// </summary>
        public Transform AppWorldTransform => CalnoDex.AppWorldService.AppWorldTransform;

        protected Transform AppUiTransform => CalnoDex.AppWorldService.AppUi;
        /// <summary>
        /// Set by SetGuiAnchor; the base class stores it but never reads it.
        /// </summary>
        protected Transform GuiAnchor;

        private readonly HashSet<CalriNiaGUIElement> _initializedGuiElements = new HashSet<CalriNiaGUIElement>();

        protected BaseUiController(CalriNiaGUIActions guiActions)
        {
            _guiActions = guiActions;
        }

        public virtual void Initialize()
        {
            
        }

        public virtual void OpenGUI()
        {
            var guiElement = InitializeGUI();
            
            OnGuiOpened(guiElement);
        }

        public event EventHandler<ICalriNiaGUIElement> OpenedGui;
        public event EventHandler<ICalriNiaGUIElement> ClosedGui;

        public virtual void CloseGui()
        {
            var guiElement = DestroyGui();
            
            OnGuiClosed(guiElement);
        }

        public virtual void SetGUIEnabled(bool isEnabled)
        {
            foreach (var element in GetInitializedElements())
            {
                element.GameObject.SetActive(isEnabled);
            }
        }

        private List<CalriNiaGUIElement> GetInitializedElements()
        {
            // Drops entries that are null or whose GameObject is gone. Unity's overloaded null and
            // bool checks treat destroyed objects as missing.
            var existingElements = _initializedGuiElements
                .Where(element => element != null 
                                  && element.Exists 
                                  && element.GameObject)
                .ToList();
            var existingUniqueElements = new HashSet<CalriNiaGUIElement>(existingElements).ToList();

            // The tracked set is rebuilt from the survivors only when de-duplication shortens the
            // list.
            if (existingUniqueElements.Count != existingElements.Count)
            {
                _initializedGuiElements.Clear();
                foreach (var existingUniqueElement in existingUniqueElements)
                {
                    _initializedGuiElements.Add(existingUniqueElement);
                }
            }

            return existingUniqueElements;
        }

        public void SetGuiAnchor(Transform anchor)
        {
            GuiAnchor = anchor;
        }

        protected void OnGuiOpened(ICalriNiaGUIElement guiElement)
        {
            OpenedGui?.Invoke(this, guiElement);
        }

        protected void OnGuiClosed(ICalriNiaGUIElement guiElement)
        {
            ClosedGui?.Invoke(this, guiElement);
        }

        protected virtual ICalriNiaGUIElement InitializeGUI()
        {
            return null;
        }

        protected virtual ICalriNiaGUIElement DestroyGui()
        {
            return null;
        }

        /// <summary>
        /// Tracks the GameObject's CalriNiaGUIElement so SetGUIEnabled can toggle it later; a second
        /// call for the same object adds nothing.
        /// </summary>
        protected virtual ICalriNiaGUIElement InitializeGUI(GameObject guiElementGameObject)
        {
            var guiElement = guiElementGameObject.GetComponent<CalriNiaGUIElement>();
            
            if (!_initializedGuiElements.Contains(guiElement))
            {
               _initializedGuiElements.Add(guiElement);
            }
            return guiElement;
        }
        
        protected virtual ICalriNiaGUIElement DestroyGui(GameObject guiElementGameObject,
            bool destroyGuiElementGameObject = true)
        {
            // The component is read before Destroy, which Unity defers to the end of the frame, so
            // the returned reference is still the element just removed. Passing false keeps the
            // GameObject alive but stops tracking it, so SetGUIEnabled ignores it.
            var guiElement = guiElementGameObject.GetComponent<CalriNiaGUIElement>();
            if (destroyGuiElementGameObject)
            {
                UnityEngine.Object.Destroy(guiElementGameObject);
            }

            if (_initializedGuiElements.Contains(guiElement))
            {
                _initializedGuiElements.Remove(guiElement);
            }

            return guiElement;
        }
        
        /// <summary>
        /// Unlike OnGuiClosed(element), which raises ClosedGui, this overload invokes the shared
        /// CloseGUI action if one is set.
        /// </summary>
        protected void OnGuiClosed()
        {
            _guiActions.CloseGUI?.Invoke();
        }
    }
}
