/*
 * Icon whose style class and tooltip follow an enum state. Setting State removes the class mapped
 * to the old state and adds the class for the new one. It then writes the mapped localized string
 * into the tooltip's "state" argument, using an empty string when there is no mapping, and
 * refreshes the tooltip text. The constructor registers that argument, so the setter only replaces
 * it.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Feedback
{
    public class FeedbackIcon<TState> : VisualElement where TState : Enum
    {
        private readonly Dictionary<TState, StyleEntry> _iconMapping;

        private readonly Dictionary<TState, LocalizedString> _tooltipArgumentsMapping;

        private readonly LocalizedTooltip _tooltipAnchor;

        private TState _state;

        public TState State
        {
            get => _state;
            set
            {
                // Removing the previous class first keeps at most one state class on the element.
                if (_state != null && _iconMapping.TryGetValue(_state, out var style))
                {
                    this.RemoveClass(style);
                }

                _state = value;

                if (_state != null)
                {
                    if (_iconMapping.TryGetValue(_state, out var style_))
                    {
                        this.AddClass(style_);
                    }

                    // States missing from the tooltip mapping get an empty LocalizedString instead
                    // of keeping the previous state's text.
                    _tooltipAnchor.LocalizedText["state"] = _tooltipArgumentsMapping.TryGetValue(_state, out var args) ? args : new LocalizedString();
                }
                else
                {
                    _tooltipAnchor.LocalizedText["state"] = new LocalizedString();
                }

                // Re-renders the tooltip with the replaced argument.
                _tooltipAnchor.LocalizedText.RefreshString();
            }
        }

        public FeedbackIcon(Dictionary<TState, StyleEntry> iconMapping, LocalizedString tooltipTemplate, Dictionary<TState, LocalizedString> tooltipArgumentMappingArgumentsMapping)
        {
            _iconMapping             = iconMapping;
            _tooltipArgumentsMapping = tooltipArgumentMappingArgumentsMapping;

            this.AddClass(Style_Button.ButtonRoot, Style_Icon.IconRoot)
                .AddChildren(_tooltipAnchor = new LocalizedTooltip { LocalizedText = tooltipTemplate.Clone() });

            // No state class is applied until State is first assigned.
            _tooltipAnchor.LocalizedText.Add("state", new LocalizedString());
        }
    }
}
