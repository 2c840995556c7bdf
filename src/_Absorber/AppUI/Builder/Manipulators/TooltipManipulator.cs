/*
 * Shows a single tooltip element shared by every target that carries this manipulator. Entering a
 * target attaches the tooltip to that target's panel, sets its text and shows it. Moving the
 * pointer repositions it near the pointer, and leaving hides it and clears the text. The tooltip,
 * the hover counter and the offsets are static, so all instances share them. Each instance's first
 * placement waits for the tooltip's next generateVisualContent call through a one-shot handler.
 */
using System;
using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Manipulators
{
    [AbsLog]
    public class TooltipManipulator : PointerManipulator
    {
        #region Constructor

        /// <summary>
        /// Callbacks are registered on this stored element, not on the base class target property.
        /// </summary>
        public TooltipManipulator(VisualElement target, LocalizedString content)
        {
            _target = target;
            _content = content;
        }

        #endregion

        #region Instance Registration

        protected override void RegisterCallbacksOnTarget()
        {
            _target.RegisterCallback<PointerEnterEvent>(OnPointerEnter);
            _target.RegisterCallback<PointerMoveEvent>(OnPointerMove);
            _target.RegisterCallback<PointerLeaveEvent>(OnPointerLeave);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            _target.UnregisterCallback<PointerEnterEvent>(OnPointerEnter);
            _target.UnregisterCallback<PointerMoveEvent>(OnPointerMove);
            _target.UnregisterCallback<PointerLeaveEvent>(OnPointerLeave);
        }

        #endregion

        #region Runtime Variables

        #region Instance Params

        private readonly VisualElement _target;
        private readonly LocalizedString _content;

        #endregion

        #region Globals

        private const int XOffset = 10;
        private const int YOffset = 20;
        private static readonly Vector3 OffsetVector = new(XOffset, YOffset, 0);

        private static readonly LocalizedString EmptyString = new();
        private static LocalizedTooltipElement _tooltip;

        /// <summary>
        /// Counts pointer enters since the last leave; only the enter that finds it at zero brings
        /// the tooltip to front and displays it.
        /// </summary>
        private static int _mutex;

        #endregion

        #region Runtime

        /// <summary>
        /// Pointer position of this instance's enter, waiting for the first generate pass; cleared
        /// to null once applied.
        /// </summary>
        private Vector3? _eventPos;

        #endregion

        #endregion

        #region Local Methods

        private void OnPointerEnter(PointerEnterEvent evt)
        {
            // The shared tooltip is created lazily on first hover and moved to the root of the
            // hovered target's panel whenever it is not already attached there.
            if (_tooltip == null)
            {
                _tooltip = new LocalizedTooltipElement()
                {
                    languageDirection = !LocalizationSettings.HasSettings || LocalizationSettings.SelectedLocale == null
                        || !LocalizationSettings.SelectedLocale.Identifier.CultureInfo.TextInfo.IsRightToLeft
                        ? LanguageDirection.LTR
                        : LanguageDirection.RTL
                }.AbsolutePosition();
                _tooltip.usageHints = UsageHints.DynamicTransform;
            }

            if (_tooltip.panel != _target.panel)
            {
                _target.panel.visualTree.Add(_tooltip);
            }

            _tooltip.LocalizedText = _content;
            // Example: entering target A then nested target B without a leave moves the counter
            // from 0 to 1 and shows the tooltip, then to 2 while only swapping the text to B's
            // content.
            if (_mutex == 0)
            {
                _tooltip.BringToFront();
                _tooltip.Display();
            }

            _mutex++;

            _eventPos = evt.position;
            // Added on every enter; OnFirstGenerate removes one subscription the first time it
            // runs.
            _tooltip.generateVisualContent += OnFirstGenerate;
        }

        private void OnFirstGenerate(MeshGenerationContext context)
        {
            if (_tooltip == null)
            {
                return;
            }

            _tooltip.generateVisualContent -= OnFirstGenerate;

            // Another path may have cleared the pending position already, so there is nothing to
            // place.
            if (_eventPos == null)
            {
                return;
            }

            PositionTooltip(_eventPos.Value);
            _eventPos = null;
        }

        private static void OnPointerMove(PointerMoveEvent evt)
        {
            if (_tooltip != null)
            {
                PositionTooltip(evt.position);
            }
        }

        private static void OnPointerLeave(PointerLeaveEvent evt)
        {
            // Any leave resets the counter to zero rather than decrementing, so the tooltip hides
            // even if an outer target is still hovered.
            _mutex = 0;
            if (_tooltip == null)
            {
                return;
            }

            _tooltip.Display(DisplayStyle.None);

            // The text is reset to the shared empty string so stale content is not kept while
            // hidden.
            _tooltip.LocalizedText = EmptyString;
        }

        #endregion

        #region Static Methods

        private static void PositionTooltip(Vector3 worldPosition)
        {
            if (_tooltip == null || _tooltip.panel == null)
            {
                return;
            }

            // The offset places the tooltip 10 right and 20 below the pointer.
            worldPosition += OffsetVector;

            var width = worldPosition.x + _tooltip.worldBound.width;
            var height = worldPosition.y + _tooltip.worldBound.height;

            var widthOffset = width - _tooltip.panel.visualTree.worldBound.xMax;
            var heightOffset = height - _tooltip.panel.visualTree.worldBound.yMax;

            // Only right and bottom overflow are corrected. Example: pointer (100, 50) becomes
            // (110, 70); with a tooltip 200 wide and a panel right edge of 250, the right edge
            // would be 310, 60 too far, so x becomes 50.
            var x = worldPosition.x + (widthOffset > 0 ? -widthOffset : 0);
            var y = worldPosition.y + (heightOffset > 0 ? -heightOffset : 0);

            _tooltip.PositionLeft(x).PositionTop(y);
        }

        #endregion

        #region Logging

        private static ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<TooltipManipulator>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Same reset as elsewhere: a logger already created is replaced at subsystem
            // registration so the next access fetches a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<TooltipManipulator>);
            }
        }

        #endregion
    }
}
