/*
 * Draws a bordered overlay that names the client being followed and offers a button to stop
 * following. Color tints the root border and the inner content background, and ClientNumber is
 * passed into the label's localized text. Setting ControllerType creates an IUlinkController from
 * the chosen type and hands it this element. The controller is bound while the element is on a
 * panel and unbound on detach or when it is replaced. The nested UxmlSerializedData builds the
 * element from UXML and applies only the attributes that were actually written.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    [UxmlElement]
    [UlinkController]
    public class FollowingUserOverlayElement : VisualElement
    {
        private readonly VisualElement _content;
        private readonly LocalizedLabel _currentlyFollowing;
        /// <summary>
        /// Public so code outside the element can reach the button, for example to attach click
        /// handling.
        /// </summary>
        public readonly LocalizedButton StopFollowButton;
        private Color _color;


        /// <summary>
        /// Starts empty, so assigning an empty string first hits the equality check and leaves the
        /// label text unset.
        /// </summary>
        private string _clientNumber = string.Empty;
        private IUlinkController _controller;
        private ControllerType _controllerType;

        public FollowingUserOverlayElement()
        {
            // Picking is ignored on the label and on the content box, so pointer events pass
            // through them. The button keeps its own picking mode and stays clickable.
            _currentlyFollowing = new StyledLabelH4()
                    .AddClass(Style_FollowFrame.Label)
                    .SetPickingMode(PickingMode.Ignore)
                ;

            StopFollowButton = new LocalizedButton()
                    .AddClass(Style_Button.Confirm, Style_Label.Plain, Style_FollowFrame.Button)
                ;
            StopFollowButton.LocalizedText = Locale_Buttons.Stop;

            _content = new VisualElement()
                .AddClass(Style_FollowFrame.Content)
                .SetPickingMode(PickingMode.Ignore)
                .AddChildren(_currentlyFollowing, StopFollowButton)
                ;

            this
                .AddClass(Style_FollowFrame.UserFollowFrameRoot)
                .AddChildren(_content);
        }

        [UxmlAttribute]
        public Color Color
        {
            get => _color;
            set
            {
                // Equal values return early. Because the field starts as default transparent
                // black, first assigning that same colour applies nothing to the border or
                // background.
                if (_color == value)
                {
                    return;
                }

                _color = value;
                this.BorderColor(value);
                _content.Background(value);
            }
        }

        [UxmlAttribute]
        public string ClientNumber
        {
            get => _clientNumber;
            set
            {
                if (_clientNumber == value)
                {
                    return;
                }

                _clientNumber = value;
                // The number is passed as an argument to the localized Following string rather
                // than concatenated, so each translation decides where it appears.
                _currentlyFollowing.LocalizedText = Locale_Follow.Following.WithArguments(value);
            }
        }


        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // Any previous controller is detached first: its panel callbacks are removed and
                // it is unbound before anything replaces it.
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                    _controller.Unbind();
                }

                // A value without a type clears the controller, stores ControllerType.Empty and
                // returns before any callbacks are registered.
                if (value.Type == null)
                {
                    _controller    = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // The type needs a parameterless constructor. A type that does not implement
                    // IUlinkController becomes null through the as cast, and the null-conditional
                    // calls below then do nothing.
                    _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;

                    // OnSerialize receives this element before Bind runs.
                    _controller?.OnSerialize(this);

                    // An element that is already on a panel gets no further AttachToPanelEvent, so
                    // it is bound here straight away.
                    if (panel != null)
                    {
                        _controller?.Bind();
                    }

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception e)
                {
                    // An exception from creation, OnSerialize or Bind resets the element to the
                    // empty state and logs a warning instead of escaping the setter. If it is
                    // thrown before the registrations, no panel callbacks are added.
                    _controller    = null;
                    _controllerType = ControllerType.Empty;

                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {e}");
                }
            }
        }

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // Reacts only when this element itself is the event target.
            if (panelEvent.target == this)
            {
                _controller?.Bind();
            }
        }

        private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
        {
            if (panelEvent.target == this)
            {
                _controller?.Unbind();
            }
        }


        [Serializable]
        [UlinkController]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            private UxmlAttributeFlags Color_UxmlAttributeFlags;

            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            private UxmlAttributeFlags ClientNumber_UxmlAttributeFlags;

            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            private UxmlAttributeFlags ControllerType_UxmlAttributeFlags;

            [SerializeField] private Color Color;
            [SerializeField] private string ClientNumber;
            [SerializeField] private ControllerType ControllerType;

            [RegisterUxmlCache]
            [System.Diagnostics.Conditional("UNITY_EDITOR")]
            public static new void Register()
            {
                UxmlDescriptionCache.RegisterType(typeof(UxmlSerializedData),
                    new UxmlAttributeNames(nameof(Color), "color"),
                    new UxmlAttributeNames(nameof(ClientNumber), "client-number"),
                    new UxmlAttributeNames(nameof(ControllerType), "controller-type")
                );
            }

            public override object CreateInstance()
            {
                return new FollowingUserOverlayElement();
            }

            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);

                var following = (FollowingUserOverlayElement)obj;

                if (ShouldWriteAttributeValue(Color_UxmlAttributeFlags))
                {
                    following.Color = Color;
                }

                if (ShouldWriteAttributeValue(ClientNumber_UxmlAttributeFlags))
                {
                    following.ClientNumber = ClientNumber;
                }

                // ControllerType is applied after Color and ClientNumber, so the controller's
                // OnSerialize already sees those values when they were written in UXML.
                if (ShouldWriteAttributeValue(ControllerType_UxmlAttributeFlags))
                {
                    following.ControllerType = ControllerType;
                }
            }
        }
    }
}
