/*
 * Defines network-serializable value types for a map feature's display data: a composite of name,
 * color, stroke, asset reference and description, plus the name and stroke parts themselves. Each
 * struct passes its fields to a Netcode BufferSerializer in a fixed order, and the same method
 * both reads and writes, so that order is the wire format. SizeOf reports a byte count built by
 * adding up the parts' counts. Equality compares every field with the default comparers, and
 * GetHashCode mixes the same fields, so equal values hash alike. ToString prints a nested "Type {
 * Member = value, ... }" form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Unity.Netcode;
using _Absorber.Core.Utility;
using static UnityNetcodePerformanceTools.NetcodeTypes;

namespace _Absorber.Core.Maps.Features.Network
{
        /// <summary>
        /// Aggregate of the five property parts of a feature, compared and serialized as one value.
        /// </summary>
        [Serializable]
        public struct DynamicFeatureProperties : INetworkSerializable, INetworkSizeable, IEquatable<DynamicFeatureProperties>
        {
                private DynamicFeatureNameProperty _nameProperty;
                private DynamicFeatureColorProperty _colorProperty;
                private DynamicFeatureStrokeProperty _strokeProperty;
                private DynamicFeatureDescriptionProperty _descriptionProperty;
                private DynamicFeatureAssetReference _assetProperty;

                /// <summary>
                /// Each field is set with default, which skips any constructor of the field's type.
                /// The stroke part therefore starts at zero width with the style enum's zero value,
                /// not the width 1 and Dots set by its own constructors.
                /// </summary>
                public DynamicFeatureProperties()
                {
                        _nameProperty = default;
                        _colorProperty = default;
                        _strokeProperty = default;
                        _assetProperty = default;
                        _descriptionProperty = default;
                }

                public DynamicFeatureNameProperty NameProperty
                {
                        get => _nameProperty;
                        set => _nameProperty = value;
                }

                public DynamicFeatureColorProperty ColorProperty
                {
                        get => _colorProperty;
                        set => _colorProperty = value;
                }

                public DynamicFeatureStrokeProperty StrokeProperty
                {
                        get => _strokeProperty;
                        set => _strokeProperty = value;
                }

                public DynamicFeatureAssetReference AssetProperty
                {
                        get => _assetProperty;
                        set => _assetProperty = value;
                }
                
                public DynamicFeatureDescriptionProperty DescriptionProperty
                {
                        get => _descriptionProperty;
                        set => _descriptionProperty = value;
                }
                
                /// <summary>
                /// Wire order is name, color, stroke, asset, description, which differs from the
                /// declaration order. Reordering these calls changes the format and breaks reading
                /// data written by peers that use the old order.
                /// </summary>
                public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
                {
                        serializer.SerializeValue(ref _nameProperty);
                        serializer.SerializeValue(ref _colorProperty);
                        serializer.SerializeValue(ref _strokeProperty);
                        serializer.SerializeValue(ref _assetProperty);
                        serializer.SerializeValue(ref _descriptionProperty);
                }

                /// <summary>
                /// Adds the five parts' reported sizes. For example, the name part always
                /// contributes its full fixed-string size plus two, however short the name is.
                /// </summary>
                public readonly int SizeOf()
                {
                        return _nameProperty.SizeOf() + _colorProperty.SizeOf()
                                + _strokeProperty.SizeOf() + _assetProperty.SizeOf() + _descriptionProperty.SizeOf();
                }
                
                /// <summary>
                /// Produces text such as "DynamicFeatureProperties { NameProperty =
                /// DynamicFeatureNameProperty { Name = x, Scale = 1 }, ... }", with each part's own
                /// ToString nested inside.
                /// </summary>
                public override string ToString()
                {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append($"{nameof(DynamicFeatureProperties)}");
                        stringBuilder.Append(" { ");
                        // PrintMembers always returns true, so a space is always added before the
                        // closing brace.
                        if (PrintMembers(stringBuilder))
                        {
                                stringBuilder.Append(' ');
                        }
                        stringBuilder.Append('}');
                        return stringBuilder.ToString();
                }
            
                private bool PrintMembers(StringBuilder builder)
                {
                        builder.Append($"{nameof(NameProperty)} = ");
                        builder.Append(NameProperty.ToString());
                        builder.Append($", {nameof(ColorProperty)} = ");
                        builder.Append(ColorProperty.ToString());
                        builder.Append($", {nameof(StrokeProperty)} = ");
                        builder.Append(StrokeProperty.ToString());
                        builder.Append($", {nameof(AssetProperty)} = ");
                        builder.Append(AssetProperty.ToString());
                        builder.Append($", {nameof(DescriptionProperty)} = ");
                        builder.Append(DescriptionProperty.ToString());
                        return true;
                }
            
                /// <summary>
                /// Defined as the negation of ==, so both operators always agree with Equals.
                /// </summary>
                public static bool operator !=(DynamicFeatureProperties left, DynamicFeatureProperties right)
                {
                        return !(left == right);
                }

                public static bool operator ==(DynamicFeatureProperties left, DynamicFeatureProperties right)
                {
                        return left.Equals(right);
                }

                
                /// <summary>
                /// Folds the field hashes one at a time by multiplying the running value by
                /// -1521134295 and adding the next hash. Overflow wraps in the default unchecked
                /// context. The fields are taken in the order name, color, stroke, description,
                /// asset, and all five are the ones Equals compares.
                /// </summary>
                public override readonly int GetHashCode()
                {
                        return (((EqualityComparer<DynamicFeatureNameProperty>.Default.GetHashCode(_nameProperty) * -1521134295 +
                                    EqualityComparer<DynamicFeatureColorProperty>.Default.GetHashCode(_colorProperty)) * -1521134295 +
                                EqualityComparer<DynamicFeatureStrokeProperty>.Default.GetHashCode(_strokeProperty)) * -1521134295 +
                                EqualityComparer<DynamicFeatureDescriptionProperty>.Default.GetHashCode(_descriptionProperty)) * -1521134295 +
                                EqualityComparer<DynamicFeatureAssetReference>.Default.GetHashCode(_assetProperty);
                }

                /// <summary>
                /// Returns false for null and for boxed values of any other type.
                /// </summary>
                public override readonly bool Equals(object obj)
                {
                        return obj is DynamicFeatureProperties other && Equals(other);
                }

                /// <summary>
                /// Short-circuits on the first field that differs, in the same field order as
                /// GetHashCode.
                /// </summary>
                public readonly bool Equals(DynamicFeatureProperties other)
                {
                        return EqualityComparer<DynamicFeatureNameProperty>.Default.Equals(_nameProperty, other._nameProperty) &&
                                EqualityComparer<DynamicFeatureColorProperty>.Default.Equals(_colorProperty, other._colorProperty) &&
                                EqualityComparer<DynamicFeatureStrokeProperty>.Default.Equals(_strokeProperty, other._strokeProperty) &&
                                EqualityComparer<DynamicFeatureDescriptionProperty>.Default.Equals(_descriptionProperty,other._descriptionProperty) &&
                                EqualityComparer<DynamicFeatureAssetReference>.Default.Equals(_assetProperty, other._assetProperty);
                }
        }
        
        /// <summary>
        /// Name text held in a 64-byte fixed string together with a scale factor. The scale is
        /// stored as FloatNetcodeHalf and converted implicitly to and from float by the Scale
        /// property.
        /// </summary>
        [Serializable]
        public struct DynamicFeatureNameProperty : INetworkSerializable, INetworkSizeable,
                IEquatable<DynamicFeatureNameProperty>
        {
                /// <summary>
                /// CopyFromTruncated copies as much of the string as fits and drops the rest
                /// instead of throwing. The scale defaults to 1.
                /// </summary>
                public DynamicFeatureNameProperty(string name)
                {
                        _name = new Unity.Collections.FixedString64Bytes();
                        Unity.Collections.FixedStringMethods.CopyFromTruncated(ref _name, name);
                        _scale = 1;
                }
            
                /// <summary>
                /// Same truncating copy as the one-argument constructor, but it takes the scale
                /// from the caller.
                /// </summary>
                public DynamicFeatureNameProperty(string name, float scale)
                {
                        _name = new Unity.Collections.FixedString64Bytes();
                        Unity.Collections.FixedStringMethods.CopyFromTruncated(ref _name, name);
                        _scale = scale;
                }

                private Unity.Collections.FixedString64Bytes _name;
                private FloatNetcodeHalf _scale;

                public Unity.Collections.FixedString64Bytes Name
                {
                        get => _name;
                        set => _name = value;
                }

                public float Scale
                {
                        get => _scale;
                        set => _scale = value;
                }
                public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
                {
                        serializer.SerializeValue(ref _name);
                        serializer.SerializeValue(ref _scale);
                }
                /// <summary>
                /// Marshalled size of the whole fixed-string struct, computed once for the type. It
                /// does not depend on how long a given name is.
                /// </summary>
                private static readonly int NameSize = Marshal.SizeOf<Unity.Collections.FixedString64Bytes>();
            
                /// <summary>
                /// NameSize + Scale (sizeof(short))
                /// </summary>
                public readonly int SizeOf()
                {
                        // The value is constant for every instance. For example, a one-letter name
                        // and a full-length name both report the fixed-string size plus 2.
                        return NameSize + sizeof(short);
                }
                public override string ToString()
                {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append($"{nameof(DynamicFeatureNameProperty)}");
                        stringBuilder.Append(" { ");
                        if (PrintMembers(stringBuilder))
                        {
                                stringBuilder.Append(' ');
                        }
                        stringBuilder.Append('}');
                        return stringBuilder.ToString();
                }
            
                private bool PrintMembers(StringBuilder builder)
                {
                        builder.Append($"{nameof(Name)} = ");
                        builder.Append(Name.ToString());
                        builder.Append($", {nameof(Scale)} = ");
                        builder.Append(Scale.ToString());
                        return true;
                }
            
                public static bool operator !=(DynamicFeatureNameProperty left, DynamicFeatureNameProperty right)
                {
                        return !(left == right);
                }

                public static bool operator ==(DynamicFeatureNameProperty left, DynamicFeatureNameProperty right)
                {
                        return left.Equals(right);
                }

                public override readonly int GetHashCode()
                {
                        // Hashes the name, then mixes in the scale with the same multiplier used
                        // by the composite struct.
                        return EqualityComparer<Unity.Collections.FixedString64Bytes>.Default.GetHashCode(_name) * -1521134295 + EqualityComparer<FloatNetcodeHalf>.Default.GetHashCode(_scale);
                }

                public override readonly bool Equals(object obj)
                {
                        return obj is DynamicFeatureNameProperty other && Equals(other);
                }

                public readonly bool Equals(DynamicFeatureNameProperty other)
                {
                        // The scale is compared in its stored FloatNetcodeHalf form, not as the
                        // float the property returns.
                        return EqualityComparer<Unity.Collections.FixedString64Bytes>.Default.Equals(_name, other._name) &&
                               EqualityComparer<FloatNetcodeHalf>.Default.Equals(_scale, other._scale);
                }
        }
        
        /// <summary>
        /// The explicit layout fixes the struct at 3 bytes, with the style at byte 0 and the width
        /// starting at byte 1.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Explicit, Size=3)]
        public struct DynamicFeatureStrokeProperty : INetworkSerializable, INetworkSizeable, IEquatable<DynamicFeatureStrokeProperty>
        {
                /// <summary>
                /// All fields are assigned before the parameters are applied, as the struct
                /// constructor requires. Calling it with no arguments gives width 1 and Dots, the
                /// same as the parameterless constructor.
                /// </summary>
                public DynamicFeatureStrokeProperty(float strokeWidth = 1, DynamicFillStyle strokeStyle = DynamicFillStyle.Dots)
                {
                        _strokeWidth = 1;
                        _strokeStyle = DynamicFillStyle.Dots;
                        _strokeWidth = strokeWidth;
                        _strokeStyle = strokeStyle;
                }
            
                /// <summary>
                /// Chosen for `new DynamicFeatureStrokeProperty()` over the all-optional
                /// constructor. Only this path, or the optional-argument constructor, gives width 1
                /// and Dots; `default` does not.
                /// </summary>
                public DynamicFeatureStrokeProperty()
                {
                        _strokeWidth = 1;
                        _strokeStyle = DynamicFillStyle.Dots;
                        _strokeWidth = 1;
                        _strokeStyle = DynamicFillStyle.Dots;
                }
            
                [FieldOffset(1)]
                private FloatNetcodeHalf _strokeWidth;
                [FieldOffset(0), MarshalAs(UnmanagedType.I1)]
                private DynamicFillStyle _strokeStyle;

                public float StrokeWidth
                {
                        get => _strokeWidth;
                        set => _strokeWidth = value;
                }

                public DynamicFillStyle StrokeStyle
                {
                        get => _strokeStyle;
                        set => _strokeStyle = value;
                }
                /// <summary>
                /// Serializes width before style, the reverse of their memory offsets. The wire
                /// order comes from these calls, not from the layout.
                /// </summary>
                public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
                {
                        serializer.SerializeValue(ref _strokeWidth);
                        serializer.SerializeValue(ref _strokeStyle);
                }
            
                /// <summary>
                /// Should be the sum of all the fields of the struct (not the actual size of the struct in memory)
                /// </summary>
                public readonly int SizeOf()
                {
                        // Hard-coded to match Size=3 in the layout attribute, so adding or
                        // resizing a field means updating both values by hand.
                        return 3;
                }
                
                public override string ToString()
                {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append($"{nameof(DynamicFeatureStrokeProperty)}");
                        stringBuilder.Append(" { ");
                        if (PrintMembers(stringBuilder))
                        {
                                stringBuilder.Append(' ');
                        }
                        stringBuilder.Append('}');
                        return stringBuilder.ToString();
                }
            
                private bool PrintMembers(StringBuilder builder)
                {
                        builder.Append($"{nameof(StrokeWidth)} = ");
                        builder.Append(StrokeWidth.ToString());
                        builder.Append($", {nameof(StrokeStyle)} = ");
                        builder.Append(StrokeStyle.ToString());
                        return true;
                }
            
                public static bool operator !=(DynamicFeatureStrokeProperty left, DynamicFeatureStrokeProperty right)
                {
                        return !(left == right);
                }

                public static bool operator ==(DynamicFeatureStrokeProperty left, DynamicFeatureStrokeProperty right)
                {
                        return left.Equals(right);
                }

                public override readonly int GetHashCode()
                {
                        // Combines the width hash and the style hash in the same way as the other
                        // property structs.
                        return EqualityComparer<FloatNetcodeHalf>.Default.GetHashCode(_strokeWidth) * -1521134295 + EqualityComparer<DynamicFillStyle>.Default.GetHashCode(_strokeStyle);
                }

                public override readonly bool Equals(object obj)
                {
                        return obj is DynamicFeatureStrokeProperty other && Equals(other);
                }

                public readonly bool Equals(DynamicFeatureStrokeProperty other)
                {
                        return EqualityComparer<FloatNetcodeHalf>.Default.Equals(_strokeWidth, other._strokeWidth) && EqualityComparer<DynamicFillStyle>.Default.Equals(_strokeStyle, other._strokeStyle);
                }
        }
}
