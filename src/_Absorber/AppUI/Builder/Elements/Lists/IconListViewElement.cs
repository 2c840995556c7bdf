/*
 * List row whose icon slot is an IconElement. It adds sprite and style-class control over that
 * icon, plus an optional controller chosen by type from UXML. Setting ControllerType unbinds any
 * earlier controller and creates a new one through reflection. The new controller reads this
 * element through OnSerialize, and it is bound at once if the element is already on a panel.
 * Attach and detach callbacks then bind and unbind it as the element enters and leaves a panel.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Visual;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;

namespace _Absorber.AppUI.Builder.Elements.Lists
{
    [UxmlElement, UlinkController]
    public partial class IconListViewElement : ListViewElementBase<IconElement>
    {
        private IUlinkController _controller;
        private ControllerType   _controllerType;

        [UxmlAttribute, UsedImplicitly]
        public Sprite IconSprite
        {
            get => IconContainer.IconSprite;
            set => IconContainer.IconSprite = value;
        }

        public void SetImageClass(StyleEntry iconClass)
        {
            // Clearing both the sprite and the old class first means only the given class styles
            // the icon afterwards.
            RemoveImageClass();
            IconContainer.SetImageClass(iconClass);
        }

        public void RemoveImageClass()
        {
            IconContainer.IconSprite = null;
            IconContainer.SetImageClass(null);
        }

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                    _controller.Unbind();
                }

                // A value with no Type resets to Empty; the handlers were already removed above,
                // so none stay registered.
                if (value.Type == null)
                {
                    _controller     = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // If the type does not implement IUlinkController, the as cast yields null;
                    // the handlers are still registered, but the null-conditional calls make them
                    // do nothing.
                    _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;

                    _controller?.OnSerialize(this);

                    if (panel != null) _controller?.Bind();

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception ex)
                {
                    _controller     = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {ex}");
                }
            }
        }

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // The target check makes binding follow only this element's own attach event.
            if (panelEvent.target == this)
                _controller?.Bind();
        }

        private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
        {
            if (panelEvent.target == this)
                _controller?.Unbind();
        }
    }
}
