/*
 * Reads popup placement settings from custom USS properties. ParsedCustomStyleProperty looks up a
 * string property, checks it against an optional regex and parses it, falling back to a default
 * when the property is missing or fails the check. PopupHandleStyle defines four such properties:
 * two anchor keywords, an x/y offset and a margin written in CSS shorthand. PopupHandleMargin is
 * the value type the margin parses into, with value equality.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.PopupContainer
{
    public class ParsedCustomStyleProperty<T> {
        private readonly CustomStyleProperty<string> _styleProperty;
        private readonly Regex _validator;
        private readonly ParseDelegate _parser;
        private readonly T _defaultValue;
        
        public delegate T ParseDelegate(string value);
        public ParsedCustomStyleProperty(string propertyKey, Regex validator, ParseDelegate parseDelegate, T defaultValue) {
            _styleProperty = new CustomStyleProperty<string>(propertyKey);
            _validator = validator;
            _parser = parseDelegate;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Returns the default when the property is missing or fails the validator. A null
        /// validator accepts any string, so the parser alone decides the result.
        /// </summary>
        public T GetFromCustomStyle(ICustomStyle style) {
            if(style.TryGetValue(_styleProperty, out var propertyValue)) {
                if (!(_validator?.IsMatch(propertyValue) ?? true)) { 
                    return _defaultValue;
                }
                return _parser(propertyValue);
            }

            return _defaultValue;
        }
    }
    
    /// <summary>
    /// Four margin edges in pixels. Equality compares all four with float.Equals, which, unlike ==,
    /// treats NaN as equal to NaN.
    /// </summary>
    public struct PopupHandleMargin : IEquatable<PopupHandleMargin> {
        public float Top;
        public float Right;
        public float Bottom;
        public float Left;
        
        /// <summary>
        /// Produces text such as "PopupHandleMargin { Top = 1, Right = 2, Bottom = 3, Left = 4 }".
        /// </summary>
        public override readonly string ToString() {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("PopupHandleMargin");
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        private readonly bool PrintMembers(System.Text.StringBuilder builder) {
            builder.Append("Top = ");
            builder.Append(Top.ToString());
            builder.Append(", Right = ");
            builder.Append(Right.ToString());
            builder.Append(", Bottom = ");
            builder.Append(Bottom.ToString());
            builder.Append(", Left = ");
            builder.Append(Left.ToString());
            return true;
        }

        public static bool operator !=(PopupHandleMargin left, PopupHandleMargin right) => !(left == right);

        public static bool operator ==(PopupHandleMargin left, PopupHandleMargin right) => left.Equals(right);

        /// <summary>
        /// Combines the four edge hashes with a constant multiplier, so equal margins always hash
        /// the same. Overflow wraps because the expression is unchecked by default.
        /// </summary>
        public override readonly int GetHashCode()
            => (((EqualityComparer<float>.Default.GetHashCode(Top) * -1521134295) + EqualityComparer<float>.Default.GetHashCode(Right)) * -1521134295 + EqualityComparer<float>.Default.GetHashCode(Bottom)) * -1521134295 + EqualityComparer<float>.Default.GetHashCode(Left);

        public override readonly bool Equals(object obj) => obj is PopupHandleMargin margin && Equals(margin);

        public readonly bool Equals(PopupHandleMargin other) => EqualityComparer<float>.Default.Equals(Top, other.Top) && EqualityComparer<float>.Default.Equals(Right, other.Right) && EqualityComparer<float>.Default.Equals(Bottom, other.Bottom) && EqualityComparer<float>.Default.Equals(Left, other.Left);
    }

    public static class PopupHandleStyle {
        private const string HandleAnchorPointKey = "--popup-handle-anchor-point";
        private const string HandlePointKey = "--popup-handle-point";
        private const string HandleOffsetKey   = "--popup-handle-offset";
        private const string HandleMarginKey   = "--popup-handle-margin";
        
         /// <summary>
         /// No validator is given, so any string reaches the parser. One of the nine keywords picks
         /// an anchor, and anything else returns the default passed in.
         /// </summary>
         private static ParsedCustomStyleProperty<PopupHandleAnchor> CreatePopupPointProp(string propertyKey, PopupHandleAnchor defaultValue)
             => new(propertyKey, null, value => {
                 return value switch
                 {
                     "top-left"      => PopupHandleAnchor.TopLeft,
                     "top-center"    => PopupHandleAnchor.TopCenter,
                     "top-right"     => PopupHandleAnchor.TopRight,
                     "center-left"   => PopupHandleAnchor.CenterLeft,
                     "center"        => PopupHandleAnchor.Center,
                     "center-right"  => PopupHandleAnchor.CenterRight,
                     "bottom-left"   => PopupHandleAnchor.BottomLeft,
                     "bottom-center" => PopupHandleAnchor.BottomCenter,
                     "bottom-right"  => PopupHandleAnchor.BottomRight,
                     _               => defaultValue
                 };
             }, defaultValue);
        
        /// <summary>
        /// When not set in the style, the anchor point defaults to BottomLeft and the handle point
        /// to TopLeft.
        /// </summary>
        public static readonly ParsedCustomStyleProperty<PopupHandleAnchor> PopupHandleAnchorPointProperty = CreatePopupPointProp(HandleAnchorPointKey, PopupHandleAnchor.BottomLeft);
        public static readonly ParsedCustomStyleProperty<PopupHandleAnchor> PopupHandlePointProperty = CreatePopupPointProp(HandlePointKey, PopupHandleAnchor.TopLeft);
        /// <summary>
        /// Accepts one or two whole-number px values, each of which may be negative. "4px" gives
        /// (4, 4) and "-2px 6px" gives (-2, 6). Decimals or extra spaces fail the regex and give
        /// Vector2.zero.
        /// </summary>
        public static readonly ParsedCustomStyleProperty<Vector2> PopupHandlePointOffsetProperty = new(HandleOffsetKey, new Regex("^(-?\\d+px )?-?\\d+px$"), value =>  {
            var values = value.Split(" ");
            var offset = new Vector2 {
                x = float.Parse(values[0].Replace("px", ""))
            };
            offset.y = values.Length > 1 ? float.Parse(values[1].Replace("px", "")) : offset.x;
            return offset;
        }, Vector2.zero);

        /// <summary>
        /// CSS-style shorthand of one to four non-negative whole px values. "4px" sets all edges to
        /// 4. "4px 8px" gives top 4, right 8, bottom 4, left 8. "1px 2px 3px" gives top 1, right 2,
        /// bottom 3, left 2. Four values set top, right, bottom and left in that order.
        /// </summary>
        public static readonly ParsedCustomStyleProperty<PopupHandleMargin> PopupMarginProperty = new(HandleMarginKey, new Regex("^(\\d+px ){0,3}\\d+px$"), value => {
            var values = value.Split(" ");
            var margin = new PopupHandleMargin {
                Top = float.Parse(values[0].Replace("px", "")),
            };
            
            margin.Right  = values.Length > 1 ? float.Parse(values[1].Replace("px", "")) : margin.Top;
            margin.Bottom = values.Length > 2 ? float.Parse(values[2].Replace("px", "")) : margin.Top;
            // Left falls back to Right, not Top, so in the three-value case the horizontal edges
            // match.
            margin.Left   = values.Length > 3 ? float.Parse(values[3].Replace("px", "")) : margin.Right;

            return margin;
        }, new PopupHandleMargin {
            Top = 0,
            Right = 0,
            Bottom = 0,
            Left = 0
        });
    }
}
