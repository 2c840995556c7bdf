/*
 * Holds up to eight optional colors for a map feature and sends only the ones in use over Netcode.
 * Each ColorN setter stores the color in its compact ColorNetcodeByte4Clamped field and sets the
 * matching flag to whether the color differs from Color.clear. NetworkSerialize handles all eight
 * flags first and then only the colors whose flag is set. SizeOf reports the byte count of that
 * layout. Equality and hashing cover all sixteen fields, flags and colors alike.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Unity.Netcode;
using UnityEngine;
using UnityNetcodePerformanceTools;
using static UnityNetcodePerformanceTools.NetcodeTypes;
using _Absorber.Core.Utility;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    
    public struct DynamicFeatureColorProperty : INetworkSerializable, INetworkSizeable, IEquatable<DynamicFeatureColorProperty>
    {
        /// <summary>
        /// Stored in the compact netcode form rather than as Color, so every read and write through
        /// the ColorN properties goes through the implicit conversion.
        /// </summary>
        private ColorNetcodeByte4Clamped _color1;
        
        /// <summary>
        /// Presence flag for _color1, set by the Color1 setter or read from the stream;
        /// NetworkSerialize writes or reads _color1 only when this is true.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        private bool _color1Used;

        private ColorNetcodeByte4Clamped _color2;
        
        [MarshalAs(UnmanagedType.I1)]
        private bool _color2Used;
		
        private ColorNetcodeByte4Clamped _color3;
        
        [MarshalAs(UnmanagedType.I1)]
        private bool _color3Used;
		
        private ColorNetcodeByte4Clamped _color4;
        
        [MarshalAs(UnmanagedType.I1)]
        private bool _color4Used;
		
        private ColorNetcodeByte4Clamped _color5;
        
        [MarshalAs(UnmanagedType.I1)]
        private bool _color5Used;
		
        private ColorNetcodeByte4Clamped _color6;
        
        [MarshalAs(UnmanagedType.I1)]
        private bool _color6Used;
		
        private ColorNetcodeByte4Clamped _color7;
        
        [MarshalAs(UnmanagedType.I1)]
        private bool _color7Used;
		
        private ColorNetcodeByte4Clamped _color8;
        
        /// <summary>
        /// The same color and flag pairing repeats for slots two to eight, and each flag gates its
        /// own color independently, so slot 2 can be used while slot 1 is not.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        private bool _color8Used;

        /// <summary>
        /// Fills slots in order from the array: element 0 goes to Color1, element 1 to Color2, and
        /// so on, and elements past the eighth are ignored. Each assignment goes through the
        /// setter, so a Color.clear entry leaves that slot unused. For example, passing (Color.red,
        /// Color.clear) sets Color1 with its flag true, stores clear in Color2 with its flag false,
        /// and then returns at the length-3 check.
        /// </summary>
        public DynamicFeatureColorProperty(params Color[] color)
        {
            // Workaround for struct initialization bug in Unity
            _color1 = default;
            // C# struct constructor rules require every field to be assigned before an instance
            // member such as the ColorN setters can be used, which is why all sixteen fields are
            // cleared first.
            _color1Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color2 = default;
            _color2Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color3 = default;
            _color3Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color4 = default;
            _color4Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color5 = default;
            _color5Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color6 = default;
            _color6Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color7 = default;
            _color7Used = false;
			
            // Workaround for struct initialization bug in Unity
            _color8 = default;
            _color8Used = false;
			
			
            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 1)
            {
                // An empty array leaves all eight slots unused, so the result equals
                // default(DynamicFeatureColorProperty).
                return;
            }

            Color1 = color[0];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 2)
            {
                return;
            }

            Color2 = color[1];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 3)
            {
                return;
            }

            Color3 = color[2];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 4)
            {
                return;
            }

            Color4 = color[3];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 5)
            {
                return;
            }

            Color5 = color[4];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 6)
            {
                return;
            }

            Color6 = color[5];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 7)
            {
                return;
            }

            Color7 = color[6];

            // Usage of if-statement is to avoid index-out-of-bounds exception
            if (color.Length < 8)
            {
                return;
            }

            // With eight or more entries every slot is assigned, and any further entries are never
            // read.
            Color8 = color[7];

        }


        /// <summary>
        /// Color1
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color1
        {
            // The getter converts the stored compact value back to a Color on each access.
            get => _color1;
            set
            {
                _color1 = value;
                // Only a color equal to Color.clear counts as unused; any other color, such as (1,
                // 0, 0, 0), marks the slot as used, and it will be sent.
                _color1Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color2
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color2
        {
            get => _color2;
            set
            {
                _color2 = value;
                _color2Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color3
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color3
        {
            get => _color3;
            set
            {
                _color3 = value;
                _color3Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color4
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color4
        {
            get => _color4;
            set
            {
                _color4 = value;
                _color4Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color5
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color5
        {
            get => _color5;
            set
            {
                _color5 = value;
                _color5Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color6
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color6
        {
            get => _color6;
            set
            {
                _color6 = value;
                _color6Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color7
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color7
        {
            get => _color7;
            set
            {
                _color7 = value;
                _color7Used = value != Color.clear;
            }
        }

        /// <summary>
        /// Color8
        /// Color can be converted automatically to and from ColorNetcodeByte4Clamped
        /// </summary>
        public Color Color8
        {
            get => _color8;
            set
            {
                _color8 = value;
                _color8Used = value != Color.clear;
            }
        }

        /// <summary>
        /// These flags are read-only and change only through the ColorN setters or through
        /// deserialization.
        /// </summary>
        public bool Color1Used => _color1Used;
        
        public bool Color2Used => _color2Used;
        
        public bool Color3Used => _color3Used;
        
        public bool Color4Used => _color4Used;
        
        public bool Color5Used => _color5Used;
        
        public bool Color6Used => _color6Used;
        
        public bool Color7Used => _color7Used;
        
        public bool Color8Used => _color8Used;
		 
        //Serialize and Deserialize the entire struct
        //Adding new variables here will also need them added to constructors and/or potential change events
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // The flags must be handled before any color. On read, a color's presence in the
            // stream is known only from its flag, so moving this call would misread every later
            // byte. SizeOf counts this call as one byte.
            NetcodeTypes.SerializeBools8AsByte(serializer, ref _color1Used, ref _color2Used, ref _color3Used , ref _color4Used , ref _color5Used , ref _color6Used , ref _color7Used , ref _color8Used );

            // On read, a slot flagged unused is reset to default. This stops a reused instance
            // from keeping an old color that Equals and GetHashCode would still compare.
            if (_color1Used)
            {serializer.SerializeValue(ref _color1);} else if (serializer.IsReader) {_color1 = default;}
			// The remaining slots follow the same rule in slot order, so writer and reader must
			// walk the slots in the same sequence for the bytes to line up.
			if (_color2Used)
            {serializer.SerializeValue(ref _color2);} else if (serializer.IsReader) {_color2 = default;}
			if (_color3Used)
            {serializer.SerializeValue(ref _color3);} else if (serializer.IsReader) {_color3 = default;}
			if (_color4Used)
            {serializer.SerializeValue(ref _color4);} else if (serializer.IsReader) {_color4 = default;}
			if (_color5Used)
            {serializer.SerializeValue(ref _color5);} else if (serializer.IsReader) {_color5 = default;}
			if (_color6Used)
            {serializer.SerializeValue(ref _color6);} else if (serializer.IsReader) {_color6 = default;}
			if (_color7Used)
            {serializer.SerializeValue(ref _color7);} else if (serializer.IsReader) {_color7 = default;}
			if (_color8Used)
            {serializer.SerializeValue(ref _color8);} else if (serializer.IsReader) {_color8 = default;}}

        //Custom Method so the serializing class can know how many bytes this struct uses
        public readonly int SizeOf()
        {
            // Counts the used slots. For example, with only Color1 and Color3 used the result is 1
            // + 2 * 4 = 9 bytes, and with no slot used it is 1.
            var itemCount = 0;
            if(_color1Used)
            {
                itemCount++;
            }
		if(_color2Used)
            {
                itemCount++;
            }
		if(_color3Used)
            {
                itemCount++;
            }
		if(_color4Used)
            {
                itemCount++;
            }
		if(_color5Used)
            {
                itemCount++;
            }
		if(_color6Used)
            {
                itemCount++;
            }
		if(_color7Used)
            {
                itemCount++;
            }
		if(_color8Used)
            {
                itemCount++;
            }
            // Each used color is counted as four bytes and the flag byte as one, following the
            // layout NetworkSerialize uses.
            return 1 // This member exists and is used for this description type
            + itemCount * 4;
        }
		
        /// <summary>
        /// String representation description for debugging purposes
        /// </summary>
        /// <returns></returns>
        public override  string ToString()
        {
            // Produces a one-line debug string such as "DynamicFeatureColorProperty { Color1 =
            // ..., Color8Used = False }", with all eight colors listed before all eight flags.
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(nameof(DynamicFeatureColorProperty));
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(' ');
            stringBuilder.Append('}');
            return (stringBuilder).ToString();
        }
		
        /// <summary>
        /// Appends every color, including those in unused slots, showing whatever each field holds.
        /// It always returns true, so ToString always adds the space before the closing brace.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append(nameof(Color1) + " = ");
            builder.Append(Color1);
            builder.Append(", ");
            builder.Append(nameof(Color2) + " = ");
            builder.Append(Color2);
            builder.Append(", ");
            builder.Append(nameof(Color3) + " = ");
            builder.Append(Color3);
            builder.Append(", ");
            builder.Append(nameof(Color4) + " = ");
            builder.Append(Color4);
            builder.Append(", ");
            builder.Append(nameof(Color5) + " = ");
            builder.Append(Color5);
            builder.Append(", ");
            builder.Append(nameof(Color6) + " = ");
            builder.Append(Color6);
            builder.Append(", ");
            builder.Append(nameof(Color7) + " = ");
            builder.Append(Color7);
            builder.Append(", ");
            builder.Append(nameof(Color8) + " = ");
            builder.Append(Color8);
            builder.Append(", ");
            builder.Append(nameof(Color1Used) + " = ");
            builder.Append(Color1Used);
            builder.Append(", ");
            builder.Append(nameof(Color2Used) + " = ");
            builder.Append(Color2Used);
            builder.Append(", ");
            builder.Append(nameof(Color3Used) + " = ");
            builder.Append(Color3Used);
            builder.Append(", ");
            builder.Append(nameof(Color4Used) + " = ");
            builder.Append(Color4Used);
            builder.Append(", ");
            builder.Append(nameof(Color5Used) + " = ");
            builder.Append(Color5Used);
            builder.Append(", ");
            builder.Append(nameof(Color6Used) + " = ");
            builder.Append(Color6Used);
            builder.Append(", ");
            builder.Append(nameof(Color7Used) + " = ");
            builder.Append(Color7Used);
            builder.Append(", ");
            builder.Append(nameof(Color8Used) + " = ");
            builder.Append(Color8Used);

            return true;
        }

        /// <summary>
        /// Both operators route through Equals(DynamicFeatureColorProperty), so they always agree
        /// with IEquatable and with each other.
        /// </summary>
        public static bool operator !=(DynamicFeatureColorProperty left, DynamicFeatureColorProperty right)
        {
            return !(left == right);
        }

        public static bool operator ==(DynamicFeatureColorProperty left, DynamicFeatureColorProperty right)
        {
            return left.Equals(right);
        }
        
        public override readonly int GetHashCode()
        {
            unchecked
            {
                // Folds the fields in a fixed order with a constant multiplier inside unchecked,
                // so overflow wraps instead of throwing. The hashed fields are exactly those that
                // Equals compares, so equal values give equal hashes.
                var hashCode = _color1.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color1Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color2.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color2Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color3.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color3Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color4.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color4Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color5.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color5Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color6.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color6Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color7.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color7Used.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color8.GetHashCode();
                hashCode = (hashCode * -1521134295) + _color8Used.GetHashCode();
                return hashCode;
            }
        }

        public override readonly bool Equals(object obj)
        {
            // A boxed comparison: null or any object that is not a DynamicFeatureColorProperty
            // gives false.
            return obj is DynamicFeatureColorProperty other && Equals(other);
        }

        public readonly bool Equals(DynamicFeatureColorProperty other)
        {
            unchecked
            {
                // Values are equal only if all eight colors and all eight flags match. The stored
                // color of an unused slot still takes part in the comparison.
                return _color1.Equals(other._color1) && _color1Used.Equals(other._color1Used) && _color2.Equals(other._color2) && _color2Used.Equals(other._color2Used) && _color3.Equals(other._color3) && _color3Used.Equals(other._color3Used) && _color4.Equals(other._color4) && _color4Used.Equals(other._color4Used) && _color5.Equals(other._color5) && _color5Used.Equals(other._color5Used) && _color6.Equals(other._color6) && _color6Used.Equals(other._color6Used) && _color7.Equals(other._color7) && _color7Used.Equals(other._color7Used) && _color8.Equals(other._color8) && _color8Used.Equals(other._color8Used);
            }
        }
    }
}
