/*
 * Carries a map locatable's saved state and its ghost placement in two encodings: Unity's asset
 * serialization and Netcode's binary buffers. Unity cannot store the fixed strings, the Guid or
 * the property object directly, so OnBeforeSerialize copies them into hidden string and byte-array
 * fields and OnAfterDeserialize rebuilds them. NetworkSerialize reads and writes the fields in one
 * fixed order, so changing the order breaks compatibility with peers. The group state writes the
 * owner, then a count, then ghost and master entries interleaved in pairs.
 */
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network.Primatives
{
    [Serializable]
    public struct MapLocatableSaveState : INetworkSerializable, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Plain-string mirror of locatableName, kept in sync only by the serialization callbacks.
        /// </summary>
        [SerializeField, HideInInspector]
        string _locNameInternal;
        [NonSerialized] public FixedString64Bytes   locatableName;
        
        public NetworkLocation locatableInfo;
        [SerializeField, HideInInspector]
        string _blueprintNameInternal;
        [NonSerialized] public FixedString64Bytes blueprintName;

        public Quaternion localRenderRot;
                
        public long instanceGuid;
        public Guid  blueprintGuid;

        [SerializeField, HideInInspector]
        string _guidStringInternal;
        /// <summary>
        /// Not stored by Unity directly; it round-trips through propertyData.
        /// </summary>
        [NonSerialized] public _Absorber.Core.Network.MapLocatable.MapPropertiesNetworkSerialized properties;
        
        [SerializeField, HideInInspector]
        byte[] propertyData;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref locatableName);
            serializer.SerializeValue(ref locatableInfo);
            serializer.SerializeValue(ref blueprintName);
            // The rotation goes through a helper instead of SerializeValue, so both sides must use
            // the same helper at this position.
            UnityNetcodePerformanceTools.NetcodeTypes.SerializeQuaternionAsEulerByte4(serializer, ref localRenderRot);

            UnityNetcodePerformanceTools.NetcodeTypes.SerializeGuid(serializer, ref blueprintGuid);
            properties.NetworkSerialize(serializer);
            serializer.SerializeValue(ref instanceGuid);
        }

        public void OnAfterDeserialize() {
            locatableName = _locNameInternal;
            
            blueprintName = _blueprintNameInternal;
            properties = new MapLocatable.MapPropertiesNetworkSerialized(propertyData);
            // An empty string leaves blueprintGuid unchanged; a malformed string makes Guid.Parse
            // throw a FormatException.
            if(!string.IsNullOrEmpty(_guidStringInternal)) blueprintGuid = Guid.Parse(_guidStringInternal);
        }

        public void OnBeforeSerialize() {
            
            _locNameInternal = locatableName.ToString();
            
            _blueprintNameInternal = blueprintName.ToString();
            // Guid.ToString() gives the hyphenated form that Guid.Parse reads back in
            // OnAfterDeserialize.
            _guidStringInternal = blueprintGuid.ToString();
            // Null property data is stored as an empty array, so the constructor in
            // OnAfterDeserialize receives an empty array rather than null.
            propertyData = properties.SerializedData ?? Array.Empty<byte>();
        }

    }
    
    [Serializable]
    public record struct MapLocatableGhostState : INetworkSerializable, ISerializationCallbackReceiver, IEquatable<MapLocatableGhostState>
    {
        public Vector3     localPosition;
        public Quaternion  localRotation;
        
        public long  instanceGuid;
        public Guid  BlueprintGuid;

        /// <summary>
        /// A 36-character Guid string fits within the 64-byte fixed string.
        /// </summary>
        [SerializeField, HideInInspector]
        FixedString64Bytes guidStringInternal;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref localPosition);
            UnityNetcodePerformanceTools.NetcodeTypes.SerializeQuaternionAsEulerByte4(serializer, ref localRotation);
            serializer.SerializeValue(ref instanceGuid);
            UnityNetcodePerformanceTools.NetcodeTypes.SerializeGuid(serializer, ref BlueprintGuid);
        }

        public void OnBeforeSerialize() {
            guidStringInternal = BlueprintGuid.ToString();
        }

        public void OnAfterDeserialize() {
            // The guid is parsed only when the stored text is non-empty, so a default state keeps
            // an empty Guid.
            if (!string.IsNullOrEmpty(guidStringInternal.ToString())) BlueprintGuid = Guid.Parse(guidStringInternal.ToString());
        }
    }

    [Serializable]
    public record struct MapLocatableGroupSaveState : INetworkSerializable, IEquatable<MapLocatableGroupSaveState>
    {
        public MapLocatableSaveState ownerState;
        public MapLocatableGhostState[] ghostStates;
        public MapLocatableSaveState[] masterStates;
        /// <summary>
        /// The count comes from ghostStates alone, so writing needs ghostStates to be non-null and
        /// masterStates to hold at least as many entries.
        /// </summary>
        public int GroupSize => ghostStates.Length;
        
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref ownerState);
            
            // Only the writer fills size; the reader gets it from the stream on the next call.
            var size = 0;
            if (serializer.IsWriter) {           
                size = GroupSize;
            }
            serializer.SerializeValue(ref size);
            if (serializer.IsReader) {
                // This rejects negative counts and counts larger than the bytes left before any
                // allocation; with 3 bytes left, a size of 5 throws, because every entry takes at
                // least one byte.
                if (size < 0 || !serializer.PreCheck(size)) {
                    throw new OverflowException($"Group size {size} does not fit the remaining buffer.");
                }
                ghostStates  = new MapLocatableGhostState[size];
                masterStates = new MapLocatableSaveState[size];
            }
            
            // Each ghost entry is followed by its master entry, so entry i of both arrays
            // describes the same group member.
            for (var i = 0; i < size; i++) {
                ref var groupState = ref ghostStates[i];
                serializer.SerializeValue(ref groupState);
                ref var locState = ref masterStates[i];
                serializer.SerializeValue(ref locState);
            }
        }
    }
}
