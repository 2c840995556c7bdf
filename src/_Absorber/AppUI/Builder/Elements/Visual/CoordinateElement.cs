/*
 * A text field that edits a NetworkLocation as a coordinate string of at most 40 characters. A
 * nested input class limits typing to digits, periods, spaces and a fixed set of letters, and it
 * formats values through ConversionHelper. Because the field is delayed, the text is parsed only
 * when an edit is committed. Text that cannot be parsed does not clear the value: StringToValue
 * returns the last location that was formatted or parsed. The label is bound to a localized
 * string.
 */
#region

using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.MathUtils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

#endregion

namespace _Absorber.AppUI.Builder.Elements.Visual
{
    [UxmlElement]
    [UsedImplicitly]
    public partial class CoordinateElement : TextValueField<NetworkLocation>, ILocalizedStringVisualElement
    {
        LocalizedString _localizedText;
        NetworkLocation _lastValidLocation;
        bool _useAltitude = true;

        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _localizedText;
            set
            {
                _localizedText = value;
                // Binds the field's label property to the localized string so the label updates
                // when the locale changes.
                SetBinding("label", value);
            }
        }

        [UxmlAttribute]
        public bool UseAltitude
        {
            get => _useAltitude;
            set => _useAltitude = value;
        }

        public CoordinateElement() : base("Coordinates", 40, new LocValueInput()) {
            _localizedText = new();
            // With isDelayed, StringToValue runs once when editing ends, not on each keystroke, so
            // partly typed coordinates are not parsed.
            isDelayed = true;

            this.AddClass(Style_Field.FieldRoot);
            // The label part may be absent, hence the null-conditional; the input part is assumed
            // to exist.
            this.Q(null, labelUssClassName)
               ?.AddClass(Style_Field.Label, Style_Label.LabelRoot, Style_Label.H4);

            var input = this.Q(null, inputUssClassName)
               .AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_Text.TextControlRoot);
            // Coordinates always read left to right, even in a right-to-left locale.
            input.languageDirection = LanguageDirection.LTR;
            input.Q(null, TextElement.ussClassName)
               .AddClass(Style_Text.Content, Style_Label.LabelRoot, Style_Label.Plain);
            
            LocalizedText = Locale_Labels.Location;
            
        }

        protected override string ValueToString(NetworkLocation loc)
        {
            // Formatting a value also records it as the fallback, so a value set from code becomes
            // the revert target.
            _lastValidLocation = loc;
            return ConversionHelper.DatumNetworkLocationToString(loc);
        }
        
        protected override NetworkLocation StringToValue(string str)
        {
            var parsed = ConversionHelper.DatumStringToNetworkLocation(str);
            // If parsing fails, the text reverts to the previous valid location, for example after
            // letters are typed where digits belong.
            if (parsed.HasValue)
                _lastValidLocation = parsed.Value;
            return _lastValidLocation;
        }

        /// <summary>
        /// Left empty, so drag gestures never change the location.
        /// </summary>
        public override void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, NetworkLocation startValue)
        {
        }
        
        class LocValueInput : TextValueInput
        {
            /// <summary>
            /// These three sets are joined into the whitelist of characters the input accepts;
            /// every other character is rejected as it is typed.
            /// </summary>
            const string LatLonChars = "1234567890. ";
            const string UpsZoneChars = "aAbByYzZNnPpQqRrSsTtUuVvWwXx";
            const string SouthHemisphereZone = "CcDdEeFfGgHhJjKkLlMm";
            const string CombinedZone = LatLonChars + UpsZoneChars + SouthHemisphereZone;

            protected override string allowedCharacters { get; } = CombinedZone;

            public override void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, NetworkLocation startValue)
            {
            }
            protected override string ValueToString(NetworkLocation value)
            {
                return ConversionHelper.DatumNetworkLocationToString(value);
            }
        }
    }
}
