/*
 * Builds a UI Toolkit element that shows a sprite followed by a localized fine-print label, sizing
 * the sprite from its aspect ratio and a UXML-set height. An optional controller, chosen by type
 * in UXML, is created by reflection, given this element, and bound or unbound as the element joins
 * or leaves a panel.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using Ulink;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Attribution
{
    [UxmlElement, UlinkController]
    public partial class Attribution : VisualElement
    {
        private readonly Label _attributionLabel = new Label()
           .AddClass(Style_Attribution.Label, Style_Label.LabelRoot, Style_Label.FinePrint);
        private readonly Image _attributionImage = new Image()
           .AddClass(Style_Attribution.Icon, Style_Icon.IconRoot);

        public Attribution()
        {
            this.AddClass(Style_Attribution.AttributionRoot)
               .AddChildren(_attributionImage, _attributionLabel);
        }

        /// <summary>
        /// Read only when AttributionImage is assigned, so it must be set before the sprite;
        /// changing it later does not resize the current image.
        /// </summary>
        [UxmlAttribute]
        public int PreferredHeight { get; set; }
        
        private LocalizedString _attributionText;
        [UsedImplicitly]
        public LocalizedString AttributionText
        {
            get => _attributionText;
            set
            {
                _attributionText = value;
                // Binds the label's text property to the localized string, so the label follows
                // that string rather than a fixed value.
                _attributionLabel.SetBinding("text", _attributionText);
            }
        }
        
        [UsedImplicitly]
        public Sprite AttributionImage
        {
            get => _attributionImage.sprite;
            set
            {
                _attributionImage.sprite = value;
                // Width keeps the sprite's shape at the preferred height: a 200x100 sprite with
                // PreferredHeight 24 gives aspect 2 and a 48x24 image. A null sprite gives width
                // 0.
                var aspectRatio = value != null ? value.rect.width / value.rect.height : 0;
                _attributionImage.Width(aspectRatio * PreferredHeight).Height(PreferredHeight);
            }
        }

#region ULINK
        
        private IUlinkController _controller;
        private ControllerType _controllerType;
        /// <summary>
        /// Each assignment first unbinds any existing controller and removes its panel callbacks,
        /// then either clears to Empty for a null type or builds a new controller.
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
                    // The as-cast leaves _controller null when the type does not implement
                    // IUlinkController, and the null-conditional calls below then do nothing.
                    _controller = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                    _controller?.OnSerialize(this);
                    // Binds at once if already in a panel, because the attach callback registered
                    // next only covers later attachments.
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
            // Only attach and detach events aimed at this element itself bind or unbind the
            // controller.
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
