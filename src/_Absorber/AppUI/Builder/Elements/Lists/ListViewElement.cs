/*
 * Plain list row with a VisualElement icon slot and an optional controller set through the
 * ControllerType UXML attribute. The setter tears down the old controller by removing its handlers
 * and calling Unbind. It then creates the new type with Activator and passes this element to
 * OnSerialize. The controller is bound at once when the element is already attached; otherwise the
 * attach and detach handlers bind or unbind it later.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;

namespace _Absorber.AppUI.Builder.Elements.Lists
{
    [UxmlElement, UsedImplicitly, UlinkController]
    public partial class ListViewElement : ListViewElementBase<VisualElement>
    {
        private IUlinkController _controller;
        private ControllerType   _controllerType;

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // The handlers are removed before the early return below, so an empty type leaves
                // none registered.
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
                    // A type with no public parameterless constructor makes CreateInstance throw,
                    // and the catch then resets both fields.
                    _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;

                    _controller?.OnSerialize(this);

                    // panel is null while the element is detached; in that case binding waits for
                    // OnControllerPanelAttach.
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
            if (panelEvent.target == this)
                _controller?.Bind();
        }

        private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
        {
            // Detaching unbinds without discarding the controller, so re-attaching binds the same
            // instance again.
            if (panelEvent.target == this)
                _controller?.Unbind();
        }
    }
}
