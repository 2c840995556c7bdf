using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using Newtonsoft.Json;
using Sirenix.Serialization;

namespace CalriNia.Services.MetadataProviderService
{
    /// <summary>
    /// Identity rests on Id, or on Name while either Id is empty. The hash uses Name alone, as a
    /// Name and its Id belong together.
    /// </summary>
    [Serializable]
    public class Metadata : IEquatable<Metadata>
    {
        /// <summary>
        ///     Invoked if <see cref="ImportState"/> changed.
        /// </summary>
        public event Action<MetadataImportState> ImportStateChanged;

        /// <summary>
        ///     Represents the <see cref="MetadataImportState"/> of <see cref="Metadata"/>.
        ///     Note: This state only refers to the loading the metadata into the client.
        /// </summary>
        [JsonIgnore]
        private MetadataImportState _importState;

        /// <summary>
        ///     Represents the <see cref="MetadataImportState"/> of <see cref="Metadata"/>.
        ///     Note: This state only refers to the loading the metadata into the client.
        /// </summary>
        /// <remarks>
        ///     Triggers <see cref="ImportStateChanged"/> using a backing field.
        /// </remarks>
        [JsonIgnore]
        public MetadataImportState ImportState
        {
            get => _importState;
            set
            {
                // Setting the same state again raises no event.
                if (_importState != value)
                {
                    _importState = value;
                    // The field is written before handlers run, so reading ImportState inside a
                    // handler gives the new state.
                    ImportStateChanged?.Invoke(_importState);
                }
            }
        }

        /// <summary>
        ///     Try to find the root of the first of the <see cref="Instances"/> of this <see cref="Metadata"/> as an
        ///     <see cref="UnityEngine.Transform"/>.
        ///     Only returns the FIRST root as there can only be one root per instance but multiple
        ///     if all the <see cref="Instances"/> are taken into account.
        ///     Will be null if the hierarchy has not fully imported.
        /// </summary>
        [JsonIgnore]
        public UnityEngine.Transform FirstRoot =>
            Instances == null || Instances.Count == 0
                ? null
                : Instances
                         .FirstOrDefault()?
                         .Tree?
                         .Roots.FirstOrDefault()?.ModelNode;

        [JsonIgnore]
        public int InstanceCount =>
            Instances?.Count ?? 0;

        /// <summary>
        ///     Gets all first roots packed into a list for ease of means.
        /// </summary>
        [JsonIgnore]
        public List<UnityEngine.Transform> InstanceRootsTransforms =>
            Instances?
                   .Where(x => x?.Tree != null && x.Tree.Roots.Any() && x.Tree.Roots.FirstOrDefault()?.ModelNode != null)
                   .Select(x => x.Tree.Roots.FirstOrDefault().ModelNode)
                   .ToList();

        /// <summary>
        ///     Checks if all of the <see cref="Instances" /> are associated
        ///     to remote files.
        /// </summary>
        [JsonIgnore]
        public bool HasOnlyRemoteData =>
            Instances?.Any(x => x != null) == true &&
            Instances.All(x => x.RemoteModelData != null && !x.RemoteModelData.IsSelfOwner);

        /// <summary>
        /// Counts the property sets plus the properties inside them. For example, two sets holding
        /// 3 and 4 properties give 2 + 3 + 4 = 9. A set whose Properties is null still counts as
        /// one.
        /// </summary>
        [JsonIgnore]
        public int MetadataCount
        {
            get
            {
                var hierarchyCount = MetadataInformation?.Count;
                var metadataCount = MetadataInformation?.Values.Sum(value => value?.Properties?.Count ?? 0);

                return hierarchyCount.GetValueOrDefault() + metadataCount.GetValueOrDefault();
            }
        }

        /// <summary>
        ///     Id of this <see cref="Metadata" />.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public Guid Id { get; set; } = Guid.Empty;

        /// <summary>
        ///     Name of this <see cref="Metadata" />.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        ///     Holds the extracted metadata.
        /// </summary>
        [field: NonSerialized]
        [field: OdinSerialize]
        public Dictionary<Guid, MetadataProperties> MetadataInformation { get; set; } =
            new Dictionary<Guid, MetadataProperties>();

        /// <summary>
        ///     The scene file instances.
        /// </summary>
        [JsonIgnore]
        public List<SceneFileInfo> Instances { get; set; } = new List<SceneFileInfo>();

        /// <summary>
        ///     Tries to update data from the given <see cref="Metadata" /> instance,
        ///     may not alter <see cref="Name" /> as <see cref="Name" /> + <see cref="Id" />
        ///     need to be matching.
        /// </summary>
        /// <param name="metadata"><see cref="Metadata" /> to update from.</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool TryUpdateData(Metadata metadata)
        {
            if (!Equals(metadata))
            {
                UnityEngine.Debug.LogError($"Could not update \"{Name}\" (Id \"{Id}\") with data from \"{metadata.Name}\" " +
                                           $"(Id \"{metadata.Id}\") as they do not match..");
                return false;
            }

            // Relies on the declared order of MetadataImportState. An update is taken only when
            // its state is the same or further along.
            if (ImportState > metadata.ImportState)
            {
                UnityEngine.Debug.LogError($"Aborted updating \"{Name}\" (Id \"{Id}\") with data from \"{metadata.Name}\" " +
                                           $"(Id \"{metadata.Id}\") " +
                                           $"as this dataset is further in the import process..");
                return false;
            }

            // When the match was made by Name because this Id was empty, this object takes over
            // the other's Id.
            if (Id == Guid.Empty) Id = metadata.Id;
            // The dictionary is taken over, not merged, so both objects now hold the same
            // instance.
            MetadataInformation = metadata.MetadataInformation;
            // Set through the property so ImportStateChanged fires on a change. Handlers run
            // before Instances is merged below.
            ImportState = metadata.ImportState;
            // Union drops duplicates by SceneFileInfo equality and keeps this list's entries
            // first.
            Instances = Instances.Union(metadata.Instances).ToList();

            return true;
        }
        
        #region Object Overrides
        
        public bool Equals(Metadata other)
        {
            if (other is null) return false;
            // When both Ids are set, only Ids are compared. Name counts while either Id is empty.
            return Id != Guid.Empty && other.Id != Guid.Empty ? Id.Equals(other.Id) : Name.Equals(other.Name);
        }

        public override bool Equals(object obj) =>
            obj != null && Equals(obj as Metadata);

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
       
        /// <summary>
        /// A null left side equals only null. A null right side is handled by Equals.
        /// </summary>
        public static bool operator ==(Metadata left, Metadata right)
        {
            if (left is null)
                return right is null;
            
            return left.Equals(right);
        }

        public static bool operator !=(Metadata left, Metadata right) => !(left == right);
        
        #endregion
    }
}
