using System;
using System.Collections.Generic;
using Sirenix.Serialization;

namespace CalriNia.Services.MetadataProviderService
{
    [Serializable]
    public class MetadataProperties : IEquatable<MetadataProperties>
    {
        /// <summary>
        /// Id of this <see cref="MetadataProperties"/>.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public Guid Id { get; set; }

        /// <summary>
        /// Name of this <see cref="MetadataProperties"/>. Does not need to be unique: i.e. the root node may be an assembly.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public string Name { get; set; }

        /// <summary>
        /// Index in hierarchy if hierarchy exists
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public int HierarchyIndex { get; set; } = -1;

        /// <summary>
        /// Holds dictionary of keys and <see cref="MetadataProperty"/> data.
        /// Can have multiple properties or can hold the root node with a child setting
        /// the children if the metadata loaded is from a hierarchy.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public Dictionary<string, MetadataProperty> Properties { get; set; } = new Dictionary<string, MetadataProperty>();

        /// <summary>
        /// Id of the <see cref="Metadata"/> this instance belongs to.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public Guid MetadataId { get; set; }

        #region Object Overrides
        
        /// <summary>
        /// Only Properties are compared. Id, Name, HierarchyIndex and MetadataId play no part.
        /// </summary>
        public bool Equals(MetadataProperties other)
        {
            if (other == null)
                return false;

            // Two sets that both lack a Properties dictionary count as equal.
            if (Properties == null && other.Properties == null)
                return true;

            if (Properties == null || other.Properties == null)
                return false;

            // With equal counts, finding every key of this set in the other proves that both hold
            // the same keys.
            if (Properties.Count != other.Properties.Count)
                return false;

            foreach (var keyValuePair in Properties)
            {
                if (!other.Properties.TryGetValue(keyValuePair.Key, out var metadataProperty))
                    return false;

                // MetadataProperty defines no Equals of its own, so two entries match only when
                // they are the same instance.
                if (!Equals(keyValuePair.Value, metadataProperty))
                    return false;
            }

            return true;
        }

        public string GetIdAsString() => 
            Id.ToString();
        
        #endregion
    }
}
