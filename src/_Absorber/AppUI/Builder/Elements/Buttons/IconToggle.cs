/*
 * Extends the UI Toolkit Toggle with an absolutely positioned icon layer laid over it, whose
 * sprite and optional USS class can be set from UXML or code. Picking mode is mirrored onto the
 * checkmark box and icon layer so all three react to the pointer alike. A controller type chosen
 * in UXML is created by reflection, given the element, and bound only while the element is
 * attached to a panel.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using Ulink;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Buttons
{
    [UxmlElement, UsedImplicitly, UlinkController]
    public partial class IconToggle : UnityEngine.UIElements.Toggle
    {
        /// <summary>
        /// Exposed under the UXML name picking-mode; the setter pushes the value to the toggle, its
        /// checkmark box and the icon layer together.
        /// </summary>
        [UxmlAttribute("picking-mode"), UsedImplicitly]
        public PickingMode pickingModeOverride
        {
            get => pickingMode;
            set
            {
                pickingMode = value;
                _boxTarget.pickingMode   = value;
                _spriteTarget.pickingMode = value;
            }
        }
        
        private Sprite _icon;
        [UxmlAttribute, UsedImplicitly]
        public Sprite Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                _spriteTarget.SetImageFromSprite(_icon);
            }
        }
        
        private readonly VisualElement _boxTarget;
        private readonly VisualElement _spriteTarget;

        private StyleEntry _iconClassHeader;
        /// <summary>
        /// An empty string clears the icon class, and the getter reports empty when none is set, so
        /// a round trip through UXML is stable.
        /// </summary>
        [UxmlAttribute, UsedImplicitly]
        public string IconClass
        {
            get => _iconClassHeader?.Class ?? string.Empty;
            set => SetToggleIconClass(value == string.Empty ? null : new StyleEntry { Class = value });
        }
        
        public IconToggle() : this(true) {}

        public IconToggle(Sprite icon) : this(true)
        {
            Icon = icon;
        }
        /// <summary>
        /// The other constructors pass true here. The base label is null, the checkmark element is
        /// found in the base toggle's tree by its USS class, and the icon layer is pinned at
        /// position 0 and added last.
        /// </summary>
        public IconToggle(bool useBackground) : base(null)
        {
            _boxTarget     = this.Q(classes: checkmarkUssClassName);
            _spriteTarget = new VisualElement()
               .AddClass(Style_Button.ButtonRoot, Style_Icon.IconRoot)
               .AbsolutePosition()
               .Position(0);
            
            this.AddClass(Style_Button.ButtonRoot, Style_Toggle.ToggleRoot).AddChildren(_spriteTarget);
        }

        /// <summary>
        /// Swaps the icon layer's extra class: an equal header returns at once, otherwise the old
        /// class is removed before the new one is added, so at most one is applied; null only
        /// removes. Returns this for chaining.
        /// </summary>
        public IconToggle SetToggleIconClass(StyleEntry newHeader)
        {
            if (_iconClassHeader == newHeader) return this;
            if(_iconClassHeader != null) _spriteTarget.RemoveClass(_iconClassHeader);
            _iconClassHeader = newHeader;
            if(newHeader != null) _spriteTarget.AddClass(newHeader);
            return this;
        }
        
        
        
#region ULINK
        
        private IUlinkController _controller;
        private ControllerType _controllerType;
        /// <summary>
        /// Same lifecycle as Attribution: the old controller is unbound and its callbacks removed,
        /// a null type clears to Empty, and failures are logged and reset to Empty.
        /// </summary>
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
                
                if (value.Type == null)
                {
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }
                
                try
                {
                    _controllerType = value;
                    _controller = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                    _controller?.OnSerialize(this);
                    // Binds now if already attached, because the attach callback only covers later
                    // attachments.
                    if(panel != null)
                        _controller?.Bind();
                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception e)
                {
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[{nameof(Ulink)}] Failed to initialize Ulink Controller: {e}");
                }
            }
        }
        
        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // The target check ignores attach and detach events meant for other elements.
            if (panelEvent.target == this)
                _controller?.Bind();
        }

        private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
        {
            if (panelEvent.target == this)
                _controller?.Unbind();
        }
        
#endregion

    }
}
