/*
 * A compass control made of a rotatable icon button and a label showing the heading in degrees.
 * Setting Heading writes the formatted number into the argument array that the label's localized
 * string was built with, refreshes that string and rotates the button. Click handling is exposed
 * through the button's Clickable.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Visual
{
    [UlinkController]
    [UxmlElement]
    public partial class CompassElement : VisualElement
    {
        #region Runtime Variables

        public float Heading
        {
            get => _heading;
            set
            {
                _heading = value;
                // Folds the value into degrees for display: -30 gives (330 % 360) = "330.0", and
                // 370 gives (730 % 360) = "10.0"; values below -360 stay negative.
                _labelArguments[0] = ((360 + value) % 360).ToString("F1");
                _label.LocalizedText.RefreshString();
                // The rotation uses the raw value around the Z axis, not the folded one.
                _button.style.rotate = new StyleRotate(Quaternion.AngleAxis(value, Vector3.forward));
            }
        }

        /// <summary>
        /// This exact array is passed to WithArguments, so changing element 0 and calling
        /// RefreshString updates the label; it starts as "0.0".
        /// </summary>
        private readonly string[] _labelArguments = {0.ToString("F1")};

        public Clickable clickable
        {
            get => _button.clickable;
            set => _button.clickable = value;
        }

        #endregion

        #region Components

        private readonly StyledLabelFinePrint _label;
        private readonly IconButton _button;

        private float _heading;

        #endregion


        #region Constructor

        public CompassElement()
        {
            this.AddClass(Style_CompassButton.CompassButtonRoot);

            this.AddChildren(
                _label = new StyledLabelFinePrint
                        {
                            LocalizedText = Locale_Labels.Compass.WithArguments(_labelArguments),
                            languageDirection = LanguageDirection.LTR
                        }.AddClass(Style_CompassButton.Heading),
                _button = new IconButton().AddClass(Style_CompassButton.Compass)
            );
        }

        #endregion
    }
}
