/*
 * Gives metadata values equality by their Name and Type; the typed Equals, the object Equals and
 * GetHashCode all rest on those two fields, so equal values hash alike.
 */
using System;
using Sirenix.Serialization;

namespace CalriNia.Services.MetadataProviderService
{
    [Serializable]
    public class MetadataValue : IEquatable<MetadataValue>
    {
        /// <summary>
        /// Name identifier of the <see cref="MetadataValue"/>
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public string Name { get; set; }

        /// <summary>
        /// Describes the var of the value which can be n * types with declaration.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public MetadataValueType Type { get; set; }

        #region Object Overrides
        
        public bool Equals(MetadataValue other)
        {
            if (other == null)
                return false;

            // No == operator is declared on this class, so this is a reference check.
            if (this == other)
                return true;

            return string.Equals(Name, other.Name) && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((MetadataValue) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply by 397 wrap on overflow; a null Name contributes 0,
                // so the hash is then just the integer value of Type.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (int) Type;
            }
        }
        #endregion
    }
}
