/*
 * Builds a color picker from a hue slider, an opacity slider and a preview swatch. When either
 * slider changes, it rebuilds a fully saturated, full-brightness color from both slider values and
 * raises ColorChanged. When Color is assigned from code, hue and alpha are pushed back into the
 * sliders silently, so only slider-driven changes raise the event. Every change restyles the
 * trackers, draggers and preview from the current color.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using Doozy.Runtime.Colors;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using Position = UnityEngine.UIElements.Position;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents;

[UxmlElement]
[UsedImplicitly]
public partial class LocalizedColorSliders : VisualElement {
    private LocalizedString _colorSliderLocalizedString = new();

    private LocalizedString _opacitySliderLocalizedString = new();
    /// <summary>
    /// Lower bound of the opacity slider, and also the alpha used when tinting the opacity track.
    /// </summary>
    private const  float    MinOpacity = 0.3f;
    private const  float    MaxOpacity = 1.0f;

    private readonly VisualElement        _previewImage;
    private readonly LocalizedSlider      _colorSlider;
    private readonly LocalizedSlider      _opacitySlider;
    private readonly VisualElement        _colorSliderTracker;
    private readonly VisualElement        _opacitySliderTracker;
    private readonly VisualElement        _colorSliderDragger;
    private readonly VisualElement        _opacitySliderDragger;
    private          Color   _color;

    public Color Color {
        get => _color;
        // Treated as an external source: the sliders are resynced without notification and
        // ColorChanged is not raised.
        set => SetColor(value, true);
    }

    public event Action<Color> ColorChanged;

    [UxmlAttribute]
    public LocalizedString ColorSliderLocalizedString {
        get => _colorSliderLocalizedString;
        set {
            _colorSliderLocalizedString = value;
            _colorSlider.LocalizedText  = value;
        }
    }

    [UxmlAttribute]
    public LocalizedString OpacitySliderLocalizedString {
        get => _opacitySliderLocalizedString;
        set {
            _opacitySliderLocalizedString = value;
            _opacitySlider.LocalizedText  = value;
        }
    }

    /// <summary>
    /// Runs the parameterless constructor first so both sliders exist before the extra classes are
    /// added to each of them.
    /// </summary>
    public LocalizedColorSliders(params StyleEntry[] extraStyles) : this() {
        _colorSlider.AddClass(extraStyles);
        _opacitySlider.AddClass(extraStyles);
    }

    public LocalizedColorSliders() {
        this.AddClass(Style_ColorSliders.ColorSlidersRoot);

        _previewImage = new VisualElement().AddClass(Style_Icon.IconRoot, Style_ColorSliders.Preview);

        var controlContainer = new VisualElement().AddClass(Style_ColorSliders.Sliders);

        _colorSlider = new LocalizedSlider()
                      .AddClass(Style_ColorSliders.ColorSlider);

        _opacitySlider = new LocalizedSlider(MinOpacity, MaxOpacity)
                        .AddClass(Style_ColorSliders.OpacitySlider);

        _colorSlider.SetName("ColorSlider");
        _colorSliderTracker =
            _colorSlider.TrackElement.AddClass(Sprite_Components_Slider.Components_sliderHueTrack);
        _colorSliderDragger = _colorSlider.DraggerElement;

        _opacitySlider.SetName("OpacitySlider");
        _opacitySliderTracker =
            _opacitySlider.TrackElement.AddClass(Sprite_Components_Slider.Components_sliderOpacityTrack);
        _opacitySliderDragger = _opacitySlider.DraggerElement;

        controlContainer.AddChildren(_colorSlider, _opacitySlider);
        this.AddChildren(_previewImage, controlContainer);
        // Both sliders share one handler, which reads both current slider values rather than the
        // event's value, so a change to either slider still yields a complete color.
        _colorSlider.RegisterValueChangedCallback(UpdateColorFromSlider);
        _opacitySlider.RegisterValueChangedCallback(UpdateColorFromSlider);

        // Starts at hue 1 and full opacity, which is pure red with alpha 1. Assigning through the
        // property also syncs the sliders to that color.
        Color = CalculateColor(1, 1f);
    }

    private void UpdateColorFromSlider(ChangeEvent<float> changedValue) {
        SetColor(CalculateColor(_colorSlider.value, _opacitySlider.value), false);
    }

    private void SetColor(Color value, bool fromExternalSource = false) {
        _color = value;

        // Only hue is used below, so an external color's saturation and brightness are not shown
        // on the slider, and the next slider move replaces them with full values.
        Color.RGBToHSV(value, out var colorHue, out var colorSaturation, out var colorBrightness);

        _colorSliderTracker.style.opacity         = value.a;
        _colorSliderDragger.style.backgroundColor = value;

        _opacitySliderTracker.style.opacity = value.a;
        // The opacity track tint comes from the current color with its alpha forced to MinOpacity,
        // so the tint itself does not vary with the chosen alpha.
        _opacitySliderTracker.style.unityBackgroundImageTintColor =
            Color.white.MixedWithColor(value with { a = MinOpacity });
        _opacitySliderDragger.style.backgroundColor = value;

        _previewImage.style.unityBackgroundImageTintColor = value;

        // External values are written back without notify so UpdateColorFromSlider is not
        // re-entered. Slider-driven values already match the sliders and only need the event.
        if (fromExternalSource) {
            _opacitySlider.SetValueWithoutNotify(value.a);
            _colorSlider.SetValueWithoutNotify(colorHue);
        } else {
            ColorChanged?.Invoke(_color);
        }
    }

    /// <summary>
    /// For example, hue 0.5 and opacity 0.6 give cyan (0, 1, 1) with alpha 0.6.
    /// </summary>
    private static Color CalculateColor(float hue, float opacity) {
        var c = Color.HSVToRGB(hue, 1.0f, 1.0f);
        c.a = opacity;
        return c;
    }

}
