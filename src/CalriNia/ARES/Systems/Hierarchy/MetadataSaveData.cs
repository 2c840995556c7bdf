using System;
using System.Collections.Generic;
using Sirenix.Serialization;

using UtilityBox;

namespace CalriNia.ARES.Systems.Hierarchy
{
    [Serializable]
    public class MetadataSaveData
    {
        /// <summary>
        /// Neutral data without metadata definition, mapping to Metadata list by index
        /// </summary>
        [NonSerialized, OdinSerialize]
        public List<string> MetadataNames = new List<string>();

        /// <summary>
        /// Serialized metadata by <see cref="CADSketchfabMetadata"/>
        /// </summary>
        [NonSerialized, OdinSerialize]
        public List<string> Metadata = new List<string>();

        public MetadataSaveData()
        {
        }

        /// <summary>
        /// Fills only Metadata. MetadataNames stays empty, so the index pairing between the two
        /// lists holds only once names are added to match.
        /// </summary>
        public MetadataSaveData(params string[] metadataJson)
        {
            Metadata.AddRange(metadataJson);
        }
    }
}
