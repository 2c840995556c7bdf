/*
 * Builds a popup field whose items are LocalizedString values and whose label text is bound to a
 * LocalizedString set through UXML or code.
 */
using JetBrains.Annotations;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    /// <summary>
    ///     A drop-down that displays a set of LocalizedString choices with a localized label.
    /// </summary>
    [UsedImplicitly]
    [UxmlElement]
    public partial class FullyLocalizedDropdown : PopupField<LocalizedString>
    {
        [UxmlAttribute]
        [UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedString;
            set
            {
                _localizedString = value;
                // Binding the label property makes the label text follow the string's resolved
                // value, so the label updates, for example, when the selected locale changes.
                SetBinding(nameof(label), _localizedString);
            }
        }

        private LocalizedString _localizedString = new();
        /// <summary>
        /// "Label" is only the initial label text. It stays on screen until LocalizedText is
        /// assigned.
        /// </summary>
        public FullyLocalizedDropdown() : base("Label")
        {
        }
    }
}
