/*
 * A search bar built from a text field with a dropdown of choices and a confirm button, passing
 * their activity out as three events. The constructor builds both children and hooks field value
 * changes, choice clicks and button clicks to private handlers that raise Changed, IndexSelected
 * and Submitted. Callers fill or clear the text and choice list at runtime. Dispose unhooks the
 * same three handlers, and LocalizedText only forwards to the button.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements
{
    [AbsLog]
    [UlinkController]
    [UxmlElement]
    public partial class SearchBarElement : VisualElement, ILocalizedStringVisualElement, IDisposable
    {
        #region Constructor

        public SearchBarElement()
        {
            this.AddClass(Style_SearchBar.SearchBarRoot, Style_Field.FieldRoot);

            _searchField = new DropDownTextField()
                .ApplyPseudoRtlSupport()
                .SetName("search-field")
                .AddClass(Style_Field.Control, Style_Control.ControlRoot);
            _searchField.RegisterValueChangedCallback(OnFieldChanged);
            _searchField.OnElementClicked += OnElementClicked;
            _searchField.AddTooltip(Locale_TooltipText.SearchBar);

            _searchButton = new LocalizedButton()
                .SetName("search-button")
                .AddClass(Style_SearchBar.Button, Style_Button.Confirm, Style_Label.Plain);
            _searchButton.clicked += OnButtonClicked;

            this.AddChildren(_searchField, _searchButton);
        }

        public void BlurField()
        {
            // The blur is handed to DelayOneFrame instead of calling ForceBlur directly.
            _searchField.DelayOneFrame(_searchField.ForceBlur);
        }


        private void OnElementClicked(int index)
        {
            IndexSelected?.Invoke(index);
        }

        /// <summary>
        /// Chaining to the parameterless constructor first ensures _searchButton exists before its
        /// text is assigned.
        /// </summary>
        public SearchBarElement(LocalizedString buttonText)
            : this()
        {
            _searchButton.LocalizedText = buttonText;
        }

        #endregion

        #region Runtime Setup

        public void SetSearchString(string searchString)
        {
            // SetValueWithoutNotify changes the text without sending a ChangeEvent, so Changed is
            // not raised.
            _searchField.SetValueWithoutNotify(searchString);
        }

        public void SetSearchList(List<string> searchList)
        {
            // Replaces the dropdown's choice list with the caller's list.
            _searchField.choices = searchList;
        }

        public void ClearSearchList()
        {
            _searchField.choices.Clear();
            // The choices are cleared in place, so the visible dropdown is refreshed explicitly
            // afterwards.
            _searchField.UpdateChoicesVisible();
        }

        public void ClearSearchInput()
        {
            // Unlike SetSearchString, this goes through the text property rather than
            // SetValueWithoutNotify.
            _searchField.text = "";
        }


        #endregion

        #region Events

        public event Action<string> Changed;
        public event Action<string> Submitted;
        public event Action<int> IndexSelected;


        private void OnFieldChanged(ChangeEvent<string> changeEvent)
        {
            // ChangeEvent<string> bubbles, so events from elements nested inside the field also
            // reach this callback; only the field's own changes raise Changed.
            if (changeEvent.target != _searchField)
            {
                return;
            }

            Changed?.Invoke(changeEvent.newValue);
        }

        private void OnButtonClicked()
        {
            // Submitted carries the field value at the moment of the click.
            Submitted?.Invoke(_searchField.value);
        }

        #endregion

        #region Components

        private readonly DropDownTextField _searchField;
        private readonly LocalizedButton _searchButton;

        #endregion

        /// <summary>
        /// Removes only the three handlers added in the constructor; the children stay attached.
        /// </summary>
        public void Dispose()
        {
            _searchField.UnregisterValueChangedCallback(OnFieldChanged);
            _searchField.OnElementClicked -= OnElementClicked;
            _searchButton.clicked -= OnButtonClicked;
        }

        #region Localized String

        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _searchButton.LocalizedText;
            set => _searchButton.LocalizedText = value;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Logger is created on first access through the Lazy wrapper.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<SearchBarElement>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // At subsystem registration the Lazy is replaced only if it was already used, so the
            // next access fetches a fresh logger.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<SearchBarElement>);
            }
        }

        #endregion
    }
}
