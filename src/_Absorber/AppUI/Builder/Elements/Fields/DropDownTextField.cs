/*
 * Text field with a list of suggested choices that shows beneath it while focused. A FocusProperty
 * watching both the field and the list drives UpdateChoicesVisible. When there are choices and the
 * field has focus, that method moves the list into the panel's root tree and positions it under
 * the input in world coordinates; when the list is hidden, it moves it back. Picking a row copies
 * that choice into the text without a change event, clears the selection, and raises
 * OnElementClicked with the index. Both value and text read a cached string kept in step by
 * SetValueWithoutNotify.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Builder.Elements.Fields
{
    [UxmlElement]
    [UsedImplicitly]
    public class DropDownTextField : LocalizedTextField
    {
        private readonly FocusProperty _focusProperty;

        private readonly ListView _choicesView;

        private List<string> _choices = new();
        private string _currentValue = string.Empty;

        public DropDownTextField()
        {
            // Fixed 20-pixel rows let the list virtualize without measuring each label.
            _choicesView = new ListView { virtualizationMethod = CollectionVirtualizationMethod.FixedHeight, fixedItemHeight = 20f };

            _focusProperty = new FocusProperty(
                true,
                this,
                _choicesView
            );

            _choicesView
                .AbsolutePosition()
                .AddClass(Style_Dropdown.DropdownRoot, Style_ItemList.ItemListRoot);

            _choicesView.selectedIndicesChanged += OnChoiceSelected;
            _choicesView.makeItem += MakeItem;
            _choicesView.bindItem += BindItem;

            // The argument is ignored; visibility is recomputed from the choice count and the
            // focus state.
            _focusProperty.FocusChanged += _ => UpdateChoicesVisible();

            this.OverflowVisible()
                .AddChildren(_choicesView);
        }

        private void BindItem(VisualElement element, int index)
        {
            // Rows come from MakeItem, so only labels are filled.
            if (element is not Label label)
                return;

            label.text = _choices[index];
        }

        private VisualElement MakeItem()
        {
            // Ignoring picking lets pointer events reach the list row rather than the label.
            return new Label
                   {
                       pickingMode = PickingMode.Ignore,
                   }
                  .AddClass(
                      Style_ItemList.Item,
                      Style_Label.LabelRoot,
                      Style_Label.Plain
                  );
        }

        [UxmlAttribute]
        public List<string> choices { get => _choices; set { _choices = value; UpdateChoices(); } }

        public override void SetValueWithoutNotify(string newValue)
        {
            base.SetValueWithoutNotify(newValue);
            _currentValue = newValue;
        }

        public virtual string value
        {
            get => _currentValue;
            set
            {
                // Captured before the cache is overwritten, for the event's previous value.
                var priValue = this._currentValue;
                SetValueWithoutNotify(value);

                if (panel != null)
                {
                    using var evt = ChangeEvent<string>.GetPooled(priValue, _currentValue);
                    evt.target = this;
                    SendEvent(evt);
                }

                NotifyPropertyChanged(ValueProperty);
            }
        }

        public string text
        {
            get => _currentValue;
            // Unlike value, setting text sends no ChangeEvent.
            set => SetValueWithoutNotify(value);
        }

        public void UpdateChoicesVisible()
        {
            if (_choices.Count != 0 && _focusProperty.IsFocused)
            {
                _choicesView.DisplayFlex();

                // Without a panel there is no root tree to move into, so only the display style
                // changes.
                if (panel == null)
                    return;

                // Moving the list to the panel root and to the front lets it draw above other
                // elements instead of inside the field.
                if (Contains(_choicesView))
                {
                    Remove(_choicesView);
                    panel.visualTree.Add(_choicesView);
                    _choicesView.BringToFront();
                }

                // The left edge of the content plus the input's left margin, and the content's
                // bottom, place the list just under the input. The point is converted to world
                // space because the list now lives at the root.
                var localPosition = new Vector2(
                    contentRect.xMin + ControlElement.resolvedStyle.marginLeft,
                    contentRect.yMax);

                _choicesView.transform.position = this.LocalToWorld(localPosition);
                _choicesView.Width(ControlElement.resolvedStyle.width);
                _choicesView.languageDirection = languageDirection;
            }
            else
            {
                _choicesView.DisplayNone();

                if (panel == null)
                    return;

                // Returning the hidden list to the field means the Contains check above moves it
                // out again on the next show.
                if (panel.visualTree.Children().Contains(_choicesView))
                {
                    panel.visualTree.Remove(_choicesView);
                    Add(_choicesView);
                }
            }
        }

        public void ForceBlur()
        {
            _focusProperty.IsFocused = false;
        }

        private void OnChoiceSelected(IEnumerable<int> selectedIndices)
        {
            // An empty selection maps to -1.
            var selectedItem = selectedIndices.AsValueEnumerable().DefaultIfEmpty(-1).First();

            if (selectedItem == -1)
            {
                SetValueWithoutNotify(string.Empty);
            }
            else
            {
                // ClearSelection re-enters this handler with no indices, which blanks the text, so
                // the choice is written a second time afterwards.
                SetValueWithoutNotify(_choices[selectedItem]);
                _choicesView.ClearSelection();
                SetValueWithoutNotify(_choices[selectedItem]);
                OnElementClicked?.Invoke(selectedItem);
            }
        }

        private void UpdateChoices()
        {
            _choicesView.itemsSource = _choices;
            // Old indices may not fit the new list.
            _choicesView.ClearSelection();
            UpdateChoicesVisible();
        }

        public event Action<int> OnElementClicked;

        private static readonly BindingId ValueProperty = new BindingId(nameof(value));

        #region  UXML

        /// <summary>
        /// Registers the choices attribute for UXML and copies it into a fresh list, so the element
        /// does not share the asset's list.
        /// </summary>
        [Serializable]
        [UsedImplicitly]
        public new class UxmlSerializedData : LocalizedTextField.UxmlSerializedData
        {
            [SerializeField] private List<string> choices;
            [SerializeField][HideInInspector][UxmlIgnore] private UxmlAttributeFlags choices_UxmlAttributeFlags;

            [RegisterUxmlCache]
            [Conditional("UNITY_EDITOR")]
            public new static void Register()
            {
                UxmlDescriptionCache.RegisterType(typeof(UxmlSerializedData), new UxmlAttributeNames(nameof(choices), "choices"));
            }

            public override object CreateInstance() => new DropDownTextField();

            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);

                var field = (DropDownTextField)obj;
                // Written only when the attribute was set and is non-null.
                if (ShouldWriteAttributeValue(choices_UxmlAttributeFlags) && (choices != null))
                {
                    field.choices = new List<string>(choices);
                }
            }
        }

        #endregion
    }
}
