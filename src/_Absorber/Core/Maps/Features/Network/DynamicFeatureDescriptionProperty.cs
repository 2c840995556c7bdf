/*
 * Carries an optional text description and sends it over Netcode only when one is present. Setting
 * Description updates the presence flag from whether the text is empty. NetworkSerialize writes
 * that flag before the text, so a reader knows whether text follows. SizeOf reports one byte for
 * the flag, plus the full marshalled size of the fixed string when a description exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using Unity.Collections;
using Unity.Netcode;
using _Absorber.Core.Utility;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    [StructLayout(LayoutKind.Explicit)]
    public struct DynamicFeatureDescriptionProperty : INetworkSerializable, INetworkSizeable, IEquatable<DynamicFeatureDescriptionProperty>
    {
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.I1)]
        private bool _hasDescription;
        
        /// <summary>
        /// Placed right after the one-byte flag in the explicit layout, so the two fields never
        /// overlap.
        /// </summary>
        [FieldOffset(1)]
        private FixedString512Bytes _description;

        /// <summary>
        /// An empty string leaves HasDescription false. Both fields are cleared first because the
        /// Description setter cannot run until every field of the struct is assigned.
        /// </summary>
        public DynamicFeatureDescriptionProperty(string description)
        {
            // Workaround for struct initialization bug in Unity
            _hasDescription = false;
            _description = default;

            Description = description;
        }
		
        public bool HasDescription => _hasDescription;

        public FixedString512Bytes Description
        {
		    get => _description;
            set
            {
                _description = value;
                _hasDescription = !value.IsEmpty;
            }
        }
		 
        //Serialize and Deserialize the entire struct
        //Adding new variables here will also need them added to constructors and/or potential change events
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        { 
            serializer.SerializeValue(ref _hasDescription);

			// On read with the flag false, the text is cleared so that no earlier description
			// survives on a reused instance.
			if (_hasDescription)
            {serializer.SerializeValue(ref _description);} else if (serializer.IsReader) {_description = default;}}

        /// <summary>
        /// Computed once for the type. This is the size of the whole fixed buffer, not the length
        /// of the current text, so a short description counts the same as a long one in SizeOf.
        /// </summary>
        private static readonly int DescriptionSize = Marshal.SizeOf<FixedString512Bytes>();

        //Custom Method so the serializing class can know how many bytes this struct uses
        public readonly int SizeOf()
        {
            return 1 // Has description is a bool
                + (_hasDescription ? DescriptionSize : 0); // Overall description size, if it is available
        }
		
        /// <summary>
        /// String representation description for debugging purposes
        /// </summary>
        /// <returns></returns>
        public override  string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(nameof(DynamicFeatureDescriptionProperty));
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(' ');
            stringBuilder.Append('}');
            return (stringBuilder).ToString();
        }
		
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append(nameof(HasDescription) + " = ");
            builder.Append(HasDescription);
            builder.Append(", ");
            builder.Append(nameof(Description) + " = ");
            builder.Append(Description);

            return true;
        }

        public static bool operator !=(DynamicFeatureDescriptionProperty left, DynamicFeatureDescriptionProperty right)
        {
            return !(left == right);
        }

        public static bool operator ==(DynamicFeatureDescriptionProperty left, DynamicFeatureDescriptionProperty right)
        {
            return left.Equals(right);
        }

        public override readonly int GetHashCode()
        {
            unchecked
            {
                var hashCode = _hasDescription.GetHashCode();
                hashCode = (hashCode * -1521134295) + _description.GetHashCode();

                return hashCode;
            }
        }

        public override readonly bool Equals(object obj)
        {
            return obj is DynamicFeatureDescriptionProperty other && Equals(other);
        }

        public readonly bool Equals(DynamicFeatureDescriptionProperty other)
        {
            unchecked
            {
                return _hasDescription.Equals(other._hasDescription) && _description.Equals(other._description);
            }
        }
    }
}
