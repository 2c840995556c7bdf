/*
 * Edits the standard identity of a symbol identification code through a single affiliation
 * dropdown. SymbolCompositeData reads the affiliation out of a code and writes it back into one.
 * SymbolComposite reads its value from the dropdown each time and exposes the dropdown's choices.
 * It raises OnValueChanged with the old and new data when the user picks an entry or when value is
 * assigned. SetValueWithoutNotify moves the dropdown without raising the event.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
using _Absorber.AppUI.Components.Field.PresetFields;
using _Absorber.AppUI.Components.Field.Utils;
using _Absorber.AppUI.Components.Field.Utils.UIDataConvertibles;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Services.NatoSymbology;
using UnityEngine.UIElements;
using static Style_SymbolComposite;

namespace _Absorber.AppUI.Components.Field.CompositeFields.SymbolComposite
{
    public record struct SymbolCompositeData : ISidcDataConvertible<SymbolCompositeData>
    {
        public SymbolStandardIdentity Affiliation;
                
        public SymbolCompositeData ApplyDataValue(SymbolIdentificationCode? dataValue)
        {
            // A null code yields Unknown, so an empty field shows the Unknown entry instead of
            // failing.
            Affiliation = dataValue?.GetStandardIdentity() ?? SymbolStandardIdentity.Unknown;
                
            return this;
        }
                
        public SymbolIdentificationCode? ApplyUIValue(SymbolIdentificationCode? dataValue)
        {
            // Null stays null because there is no code whose identity could be changed.
            if (dataValue == null) return dataValue;
                    
            // Only Affiliation is passed to ChangeIdentity, with the incoming code as the base.
            dataValue = dataValue.Value.ChangeIdentity(Affiliation);
                    
            return dataValue;
        }
    }
    
    public class SymbolComposite : VisualElement, IAbsValueField<SymbolCompositeData>
    {
        /// <summary>
        /// The only storage for the composite's state: the value getter builds fresh data from this
        /// dropdown on every read.
        /// </summary>
        private readonly GenericDropdown<SymbolStandardIdentity> _affiliation;
        public event Action<AbsValueFieldChange<SymbolCompositeData>> OnValueChanged;


        public SymbolCompositeData value
        {
            get
            {
                var result = new SymbolCompositeData
                {
                    Affiliation = _affiliation.value,
                };

                return result;
            }
            // The current dropdown state is passed as the old value, so listeners get a before and
            // after pair.
            set => SetValue(this.value, value);
        }

        public List<SymbolStandardIdentity> Affiliations
        {
            get => _affiliation.choices;
            set => _affiliation.choices = value;
        }

        public void SetValueWithoutNotify(SymbolCompositeData newValue)
        {
            SetValue(value, newValue, true);
        }


        public SymbolComposite()
        {
            this.AddClass(SymbolCompositeRoot)
                .AddChildren(
                    _affiliation = LocalizedDropdownPresets.AffiliationDropdown(Locale_Labels.Affiliation)
                        .AddClass(Style_Field.Row)
                );

            _affiliation.RegisterValueChangedCallback(OnAffiliationChanged);
        }

        /// <summary>
        /// The callback fires only after the dropdown already holds the new choice. The old data is
        /// therefore rebuilt by copying the current value and putting back evt.previousValue.
        /// </summary>
        private void OnAffiliationChanged(ChangeEvent<SymbolStandardIdentity> evt)
        {
            var oldValue = value;
            oldValue.Affiliation = evt.previousValue;


            // SetValue writes the same affiliation back without notify, so the dropdown does not
            // re-enter this callback, and then raises the composite event once.
            SetValue(oldValue, value);
        }
        
        private void SetValue(SymbolCompositeData oldValue, SymbolCompositeData newValue, bool withoutNotify = false)
        {
            // Writing silently keeps this step from triggering OnAffiliationChanged again.
            _affiliation.SetValueWithoutNotify(newValue.Affiliation);

            if(!withoutNotify)
                OnValueChanged?.Invoke(new AbsValueFieldChange<SymbolCompositeData>
                {
                    OldValue = oldValue,
                    NewValue = newValue
                });
        }
    }
}
