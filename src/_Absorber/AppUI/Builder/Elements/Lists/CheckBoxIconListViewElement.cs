/*
 * A list row whose content is a checkbox-and-icon group; its icon, checkbox visibility and value
 * all pass straight through to that group. A Ulink controller can be attached through the
 * ControllerType attribute. Setting it tears down the old controller, creates an instance of the
 * new type and lets it read this element. It binds the controller at once if the element is
 * already in a panel, and from then on binds and unbinds it as the element attaches to and
 * detaches from a panel.
 */
using System;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;

namespace _Absorber.AppUI.Builder.Elements.Lists
{
    /// <summary>
    /// List row with a checkbox and an icon in front of its label; value and change notifications
    /// come from the checkbox, which can be hidden with <see cref="UseCheckbox"/>.
    /// </summary>
    [UxmlElement, UsedImplicitly, UlinkController]
    public partial class CheckBoxIconListViewElement : ListViewElementBase<CheckBoxIconGroupElement>, INotifyValueChanged<bool>
    {
        /// <summary>
        /// Null when no controller type is set or its creation failed.
        /// </summary>
        private IUlinkController _controller;
        private ControllerType   _controllerType;

        [UxmlAttribute, UsedImplicitly]
        public Sprite IconSprite
        {
            get => IconContainer.IconSprite;
            set => IconContainer.IconSprite = value;
        }

        [UxmlAttribute]
        public bool UseCheckbox
        {
            get => IconContainer.UseCheckbox;
            set => IconContainer.UseCheckbox = value;
        }

        /// <summary>
        /// Setting it goes through the checkbox, which raises the change event.
        /// </summary>
        public bool value
        {
            get => IconContainer.value;
            set => IconContainer.value = value;
        }

        public void SetValueWithoutNotify(bool newValue)
        {
            IconContainer.SetValueWithoutNotify(newValue);
        }

        public CheckBoxIconListViewElement SetImageClass(StyleEntry iconClass)
        {
            IconContainer.SetImageClass(iconClass);
            return this;
        }

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            // Same controller lifecycle as IconListViewElement: unbind and unregister the old
            // controller, then build, serialize and bind the new one.
            set
            {
                // Old handlers come off before new ones go on, so the element never holds two
                // registrations.
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                    _controller.Unbind();
                }

                if (value.Type == null)
                {
                    _controller     = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // The as-cast yields null for a type that is not an IUlinkController; the
                    // null-conditional calls below then do nothing, though the type is still
                    // stored and the handlers registered.
                    _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;

                    _controller?.OnSerialize(this);

                    // Outside a panel the bind waits for OnControllerPanelAttach.
                    if (panel != null) _controller?.Bind();

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception ex)
                {
                    // Any exception from creation, OnSerialize or Bind leaves the element with no
                    // controller and the Empty type.
                    _controller     = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {ex}");
                }
            }
        }

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // Only attach events aimed at this element itself bind the controller.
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
