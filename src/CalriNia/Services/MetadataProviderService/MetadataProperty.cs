using System;
using Sirenix.Serialization;

namespace CalriNia.Services.MetadataProviderService
{
    /// <summary>
    /// Declares no equality members, so two instances are compared by reference, even when Key and
    /// Value match.
    /// </summary>
    [Serializable]
    public class MetadataProperty
    {
        /// <summary>
        /// Id of the <see cref="MetadataProperties"/> this instance belongs to.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public Guid MetadataPropertiesId { get; set; }

        /// <summary>
        /// Key of this <see cref="MetadataProperty"/>.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public string Key { get; set; }

        /// <summary>
        /// The value of the <see cref="MetadataProperty"/>, typed <see cref="MetadataValue"/>.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public MetadataValue Value { get; set; }

        public bool IsFavorite { get; set; }
    }
}
