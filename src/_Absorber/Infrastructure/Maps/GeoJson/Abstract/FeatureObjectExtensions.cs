/*
 * Turns a map feature's attribute table into display settings: a name, a fill, a stroke, and
 * style, altitude and scale values. BuildProperties reads the attributes directly when they carry
 * a KML style, icon or stroke key; otherwise it asks the OsmCssSelector singleton. Either result
 * may then be replaced by a match from the FeatureVisualizerTagLookup singleton. Colours come from
 * HTML or rgba(...) strings, and a separate opacity key can override their alpha. When no usable
 * colour is found, a rotating palette shared by all callers supplies one. Helpers also tag every
 * feature in a collection and give features without an id one taken from their geometry's hash
 * code.
 */
using System;
using System.Globalization;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Singleton;
using NetTopologySuite.Features;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;
namespace _Absorber.Infrastructure.Maps.GeoJson.Abstract {
  public static class FeatureObjectExtensions {
    private static class ColorPicker {
      /// <summary>
      /// Shared by every caller for the life of the app, so the colour a feature gets depends on
      /// how many colours were handed out before it.
      /// </summary>
      private static int _colorIndex;

      public static Color GetColor() {
        // The index advances before the read, so the first call returns blue. The seventh call
        // wraps to index 0 (yellow), and then the cycle of seven repeats.
        _colorIndex = (_colorIndex + 1) % ColorList.Length;
        return ColorList[_colorIndex];
      }

      private static readonly Color[] ColorList = new[] {
        Color.yellow, Color.blue, Color.green, Color.red, Color.cyan, Color.magenta, Color.gray,
      };
    }

    // rgba(255,128,0,0.8)

    #region Public

    public static FeatureVisualizerProperties BuildProperties(this IFeature feature) {
      FeatureVisualizerProperties defProps;
      // Only the presence of a key is tested, not its value. A simplestyle-like feature with just
      // a "stroke" key therefore also takes the KML route.
      if (feature.Attributes.ContainsKey(GoogleKmlStyleIdentifierKey) ||
          feature.Attributes.ContainsKey(GoogleKmlIconIdentifierKey) ||
          feature.Attributes.ContainsKey("stroke")) {
        defProps = BuildKmlProperties(feature);
      } else {
        defProps = BuildOsmProperties(feature);
      }

      // The lookup gets the default properties as input. When it returns true, its result replaces
      // them completely.
      if (!ScriptableObjectSingleton<FeatureVisualizerTagLookup>.Instance.TryGetFeaturePropertiesFromTags(feature, defProps, out var overrideProps)) {
        return defProps;
      }

      return overrideProps;
    }

    #endregion

    #region KML Properties

    private static FeatureVisualizerProperties BuildKmlProperties(IFeature feature) {
      return new FeatureVisualizerProperties(feature.Attributes);
    }

    #endregion

    #region OSM Properties
    
    /// <summary>
    /// Both names default to empty. The English name prefers "nameEnglish", then "name_en", and
    /// otherwise falls back to the local name. For example, {name:"Köln", name_en:"Cologne"} gives
    /// ("Köln", "Cologne"), and {name:"Köln"} gives ("Köln", "Köln").
    /// </summary>
    private static FeatureVisualizerNameProperty BuildNameProperty(IAttributesTable propertyDict) {
      var name = string.Empty;
      if (propertyDict.TryGetValue<string>("name", out var localName)) {
        name = localName;
      }

      var nameEnglish = name;
      if(propertyDict.TryGetValue<string>("nameEnglish", out var enName)) {
        nameEnglish = enName;
      }else if(propertyDict.TryGetValue<string>("name_en", out enName)) {
        nameEnglish = enName;
      }

      return new FeatureVisualizerNameProperty(name, nameEnglish);
    }
    private static FeatureVisualizerFillProperty BuildFillProperty(IAttributesTable propertyDict) {
      var fill = GetColorFromProperties(propertyDict, "fill", "fill-opacity");
      // Fill opacity defaults to 0 when "fill-opacity" is absent or unparsable, unlike stroke
      // opacity's 0.75. This field is kept apart from the alpha already inside the fill colour.
      var fillOpacity = 0f;
      if (propertyDict.TryGetInvariantFloat("fill-opacity", out var intFillOpacity)) {
        fillOpacity = intFillOpacity;
      }
      return new FeatureVisualizerFillProperty(fill, fillOpacity);
    }

    private static FeatureVisualizerStrokeProperty BuildStrokeProperty(IAttributesTable propertyDict) {
      var strokeColor = GetColorFromProperties(propertyDict, "stroke", "stroke-opacity");
      var strokeOpacity = 0.75f; // default stroke opacity
      if (propertyDict.TryGetInvariantFloat("stroke-opacity", out var intStrokeOpacity)) {
        strokeOpacity = intStrokeOpacity;
      }

      // Width defaults to 1 when "stroke-width" is missing or is not an invariant-culture float.
      var strokeWidth = 1f;
      if (propertyDict.TryGetInvariantFloat("stroke-width", out var intStrokeWidth)) {
        strokeWidth = intStrokeWidth;
      }

      return new FeatureVisualizerStrokeProperty(strokeColor, strokeOpacity, strokeWidth);
    }

    private static FeatureVisualizerProperties BuildOsmProperties(IFeature feature) {
      return ScriptableObjectSingleton<OsmCssSelector>.Instance.BuildProperties(feature.Attributes);
    }

    /// <summary>
    /// HTML parsing is tried first and the rgba pattern second. A value matching neither is left as
    /// transparent black and then replaced by the palette below.
    /// </summary>
    private static Color GetColorFromProperties(this IAttributesTable obj, string colorKey, string opacityKey) {
      Color color = new Color(0, 0, 0, 0);
      if (obj.TryGetValue<string>(colorKey, out var lineColor)) {
        // A hex or named colour keeps its own alpha unless a numeric opacity value overrides it.
        if (ColorUtility.TryParseHtmlString(lineColor, out var parsedColor)) {
          color = parsedColor;
          if (obj.TryGetInvariantFloat(opacityKey, out var parsedOpacity)) {
            color.a = parsedOpacity;
          }
        }else if (ColorRegex.IsMatch(lineColor)) {
          // The RGB components are divided by 255, while alpha is taken as given. For example,
          // "rgba(255,128,0,0.8)" yields (1, 0.502, 0, 0.8).
          var match = ColorRegex.Match(lineColor);
          var red = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) / 255f;
          var green = float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) / 255f;
          var blue = float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) / 255f;
          var alpha = float.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);

          color = new Color(red, green, blue, alpha); // RGBA color

          if (obj.TryGetInvariantFloat(opacityKey, out var opacity)) {
            color.a = opacity;
          }
        }
      }

      // Any result equal to fully transparent black counts as "no colour". This includes an
      // explicit "#00000000", or black with opacity "0", so it is replaced by the next palette
      // colour at alpha 0.75.
      if (color == new Color(0, 0, 0, 0)) {
        color = ColorPicker.GetColor();
        color.a = 0.75f;
      }

      return color;
    }

    /// <summary>
    /// True when the key holds a string that parses as a float in the invariant culture (so "0.5",
    /// never "0,5"); the value is only meaningful when this returns true.
    /// </summary>
    private static bool TryGetInvariantFloat(this IAttributesTable obj, string key, out float value) {
      value = 0f;
      return obj.TryGetValue<string>(key, out var text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    #endregion

    #region Helper Methods

    public static void AddCustomTags(this FeatureCollection collection, string tag) {
      // Runs AddCustomTag with the same tag on each feature in the collection.
      collection.ForEach(x => x.AddCustomTag(tag));
    }

    public static void GenerateOptionalIds(this FeatureCollection collection) {
      collection.ForEach(feature => {
        // Features that already report an optional id keep it. Only the others get a generated
        // one.
        if (feature.TryGetOptionalId(out _)) {
          return;
        }

        var hash = feature.Geometry.GetHashCode();
        feature.SetFeatureId(hash);
      });
    }

    #endregion

    #region Constants

    /// <summary>
    /// Matches "rgba(r, g, b, a)" in any letter case, with whitespace allowed only after commas.
    /// Each number is digits with an optional decimal point, with no sign or exponent. The pattern
    /// is unanchored, so it can match inside a longer string.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex ColorRegex = new System.Text.RegularExpressions.Regex(@"rgba\(([0-9]*[.]?[0-9]+),\s*([0-9]*[.]?[0-9]+),\s*([0-9]*[.]?[0-9]+),\s*([0-9]*[.]?[0-9]+)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    private const string GoogleKmlStyleIdentifierKey = "styleUrl";
    private const string GoogleKmlIconIdentifierKey = "icon";

    #endregion

    #region Helper Types

    [Serializable]
    public enum FillStyle : byte {
      Solid,
      Dots,
      Dashes,
    }

    [Serializable]
    public readonly record struct FeatureVisualizerNameProperty(string Name, string NameEnglish) {

    }

    [Serializable]
    public readonly record struct FeatureVisualizerFillProperty(Color Fill, float FillOpacity) {
    }


    /// <summary>
    /// GetProperty builds the record on its first call and caches it in _proInst. Later edits to
    /// Fill or FillOpacity on the same instance are not reflected. Because this is a struct, a call
    /// made through a copy caches only on that copy.
    /// </summary>
    [Serializable]
    public struct FeatureVisualizerFillPropertyInspectorHook {
      public Color Fill;
      public float FillOpacity;

      private FeatureVisualizerFillProperty? _proInst;

      public FeatureVisualizerFillProperty GetProperty() => _proInst ?? (_proInst = new FeatureVisualizerFillProperty(this.Fill, this.FillOpacity)).Value;
    }

    [Serializable]
    public readonly record struct FeatureVisualizerStrokeProperty(Color Stroke, float StrokeOpacity, float StrokeWidth) {
    }

    /// <summary>
    /// Works like the fill hook above: the first GetProperty call freezes the stroke values into
    /// the cache.
    /// </summary>
    [Serializable]
    public struct FeatureVisualizerStrokePropertyInstpectorHook {
      public Color Stroke;
      public float StrokeOpacity;
      public float StrokeWidth;

      private FeatureVisualizerStrokeProperty? _proInst;

      public FeatureVisualizerStrokeProperty GetProperty() => _proInst ?? (_proInst = new FeatureVisualizerStrokeProperty(this.Stroke, this.StrokeOpacity, this.StrokeWidth)).Value;
    }

    /// <summary>
    /// The attribute-table constructor derives the name, fill and stroke through the builders
    /// above. Both constructors default to a solid fill, a 1 m altitude offset, a scale multiplier
    /// of 1 and curve index 0.
    /// </summary>
    [Serializable]
    public struct FeatureVisualizerProperties {
      public readonly FeatureVisualizerNameProperty NameProperty;
      public readonly FeatureVisualizerFillProperty FillProperty;
      public readonly FeatureVisualizerStrokeProperty StrokeProperty;

      /// <summary>
      /// The setters are private, so after construction these values change only through Odin
      /// serialization.
      /// </summary>
      [OdinSerialize] public FillStyle FillStyle { get; private set; }
      [OdinSerialize] public float AltitudeOffsetMeters { get; private set; }
      [OdinSerialize] public float ScaleMultiplier { get; private set; }
      [OdinSerialize] public int ScaleCurveIndex { get; private set; }

      public FeatureVisualizerProperties(IAttributesTable properties, FillStyle style = FillStyle.Solid, float altitudeOffsetMeters = 1f, float scaleMultiplier = 1f, int scaleCurveIndex = 0) {
        NameProperty = BuildNameProperty(properties);
        FillProperty = BuildFillProperty(properties);
        StrokeProperty = BuildStrokeProperty(properties);
        FillStyle = style;
        AltitudeOffsetMeters = altitudeOffsetMeters;
        ScaleMultiplier = scaleMultiplier;
        ScaleCurveIndex = scaleCurveIndex;
      }

      public FeatureVisualizerProperties(FeatureVisualizerNameProperty nameProperty, FeatureVisualizerFillProperty fillProperty, FeatureVisualizerStrokeProperty strokeProperty,
        FillStyle style = FillStyle.Solid, float altitudeOffsetMeters = 1f, float scaleMultiplier = 1f, int scaleCurveIndex = 0) {
        NameProperty = nameProperty;
        FillProperty = fillProperty;
        StrokeProperty = strokeProperty;
        FillStyle = style;
        AltitudeOffsetMeters = altitudeOffsetMeters;
        ScaleMultiplier = scaleMultiplier;
        ScaleCurveIndex = scaleCurveIndex;
      }
    }

    #endregion
  }
}
