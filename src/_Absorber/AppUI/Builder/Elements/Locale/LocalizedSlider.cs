/*
 * A UI Toolkit Slider whose label is a LocalizedString bound to the built-in label property. The
 * constructor finds the slider's input container, track and dragger by their built-in USS class
 * names and adds the project's field and slider classes to them. It also keeps the track and
 * dragger in read-only fields so other code can style them further.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    [UxmlElement, AbsLog,  UsedImplicitly]
    public partial class LocalizedSlider : Slider, ILocalizedStringVisualElement
    {
        [UxmlAttribute, UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedString;
            set
            {
                _localizedString = value;
                this.SetBinding("label", _localizedString);
                labelElement.ApplyFieldLabelStyle();
            }

        }
        
        public readonly VisualElement TrackElement;
        public readonly VisualElement DraggerElement;

        /// <summary>
        /// This is set inline, so the getter returns a non-null LocalizedString before anything is
        /// assigned.
        /// </summary>
        private LocalizedString _localizedString = new();

        public LocalizedSlider(float minValue, float maxValue) : base(minValue, maxValue)
        {
            this.AddClass(Style_Field.FieldRoot);
            
            var sliderContainer = this.Q(className: inputUssClassName).AddClass(Style_Field.Control, Style_Slider.SliderControlRoot);
            
            TrackElement = sliderContainer.Q(className: trackerUssClassName).AddClass(Style_Slider.Track);
            DraggerElement = sliderContainer.Q(className: draggerUssClassName).AddClass(Style_Slider.Dragger);
        }

        /// <summary>
        /// The parameterless constructor gives a range of 0 to 1. Slider's own low and high value
        /// attributes can change that range afterwards.
        /// </summary>
        public LocalizedSlider() : this(0.0f, 1f) { }
    }
}
