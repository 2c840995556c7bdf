/*
 * Builds a row of three icon buttons for creating a GeoJSON point, line and polygon, each with its
 * sprite class and localized tooltip. The buttons are public so other code can react to presses.
 * An optional IUlinkController, chosen through the controller-type UXML attribute, is created,
 * given this element, and bound while the element is attached to a panel. A lazily created static
 * logger is replaced at subsystem registration once it has been created.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    [AbsLog("")]
    [UxmlElement]
    [UsedImplicitly]
    [UlinkController]
    public class GeojsonCreationButtonsElement : VisualElement
    {
        public readonly IconButton CreatePoint;
        public readonly IconButton CreateLine;
        public readonly IconButton CreatePolygon;

        private IUlinkController _controller;

        private ControllerType _controllerType;

        public GeojsonCreationButtonsElement()
        {
            // Uses GetType() rather than a fixed string, so a subclass is named after its own
            // type.
            this.SetName(GetType().Name);

            CreatePoint = new IconButton()
                    .AddClass(Sprite_GeoJSON.GeojsonPoint)
                    .AddTooltip(Locale_TooltipText.CreateNewPoint)
                ;

            CreateLine = new IconButton()
                    .AddClass(Sprite_GeoJSON.GeojsonLine)
                    .AddTooltip(Locale_TooltipText.CreateNewLine)
                ;

            CreatePolygon = new IconButton()
                    .AddClass(Sprite_GeoJSON.GeojsonPolygon)
                    .AddTooltip(Locale_TooltipText.CreateNewPolygon)
                ;

            // The order of addition sets the on-screen order: point, then line, then polygon.
            this.AddChildren
            (
                CreatePoint,
                CreateLine,
                CreatePolygon
            );
        }

        #region Observable Controller

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // The old controller is unregistered and unbound before anything else, so no more
                // than one controller from this setter is bound at a time.
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                    _controller.Unbind();
                }

                if (value.Type == null)
                {
                    _controller    = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // A type without a parameterless constructor throws into the catch below. A
                    // type not implementing IUlinkController yields null, so the later calls are
                    // skipped.
                    _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;

                    _controller?.OnSerialize(this);

                    // Binds straight away when the element is already on a panel, since no new
                    // AttachToPanelEvent will arrive for it.
                    if (panel != null)
                    {
                        _controller?.Bind();
                    }

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception e)
                {
                    // On failure the element is left with no controller and ControllerType.Empty,
                    // and a warning is logged instead of throwing.
                    _controller    = null;
                    _controllerType = ControllerType.Empty;

                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {e}");
                }
            }
        }

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // Reacts only to events whose target is this element.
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

        #endregion

        #region LOGGER

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at SubsystemRegistration and replaces the Lazy only if it already produced a
        /// logger. A logger from an earlier run is therefore not reused when static fields survive
        /// between play sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GeojsonCreationButtonsElement>());
            }
        }
        /// <summary>
        /// Lazy defers the ZLog.GetLogger call until Logger is first read.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(()=> ZLog.GetLogger<GeojsonCreationButtonsElement>());

        #endregion


        [Serializable]
        [AbsLog("")]
        [UlinkController]
        [UsedImplicitly]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            private UxmlAttributeFlags ControllerType_UxmlAttributeFlags;

            [SerializeField] private ControllerType ControllerType;

            [RegisterUxmlCache]
            [System.Diagnostics.Conditional("UNITY_EDITOR")]
            public static new void Register()
            {
                UxmlDescriptionCache.RegisterType(typeof(UxmlSerializedData),
                    new UxmlAttributeNames(nameof(ControllerType), "controller-type")
                );
            }

            public override object CreateInstance()
            {
                return new GeojsonCreationButtonsElement();
            }

            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);

                var element = (GeojsonCreationButtonsElement)obj;

                // Only a controller-type attribute actually written in UXML sets a controller.
                // Otherwise the element keeps none.
                if (ShouldWriteAttributeValue(ControllerType_UxmlAttributeFlags))
                {
                    element.ControllerType = ControllerType;
                }
            }
        }
    }
}
