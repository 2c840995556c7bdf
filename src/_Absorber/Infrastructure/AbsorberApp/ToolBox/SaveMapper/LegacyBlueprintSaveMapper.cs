/*
 * Maps legacy blueprint guids to addressable guids, and legacy blueprint names to legacy guids, in
 * two serialized dictionaries. A lookup by name chains both maps: name to legacy guid, then legacy
 * guid to new guid.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox.SaveMapper
{
    [CreateAssetMenu(fileName = "LegacyMapper", menuName = "Mapper/Legacy")]
    public class LegacyBlueprintSaveMapper : SerializedScriptableObject
    {
        [OdinSerialize,Tooltip("Key: Legacy Guid. Value: Addressable Guid")] 
        private Dictionary<Guid, Guid> _mapper = new();

        [OdinSerialize,Tooltip("Key: Legacy Name. Value: Legacy Guid")] 
        private Dictionary<string, Guid> _nameMapper = new();

        /// <summary>
        /// This checks only the guid map, never the name map.
        /// </summary>
        public bool Exists(BlueprintIdentifier identifier) => _mapper.ContainsKey(identifier.guid);

        /// <summary>
        /// TryAdd keeps the first mapping for a legacy guid, and a later call with the same guid is
        /// ignored.
        /// </summary>
        public void AddToMapper(BlueprintIdentifier oldIdentifier, BlueprintIdentifier newIdentifier)
            => _mapper.TryAdd(oldIdentifier.guid, newIdentifier.guid);

        public bool TryGetBlueprintIdentifier(BlueprintIdentifier oldIdentifier, out BlueprintIdentifier? newIdentifier)
        {
            if (_mapper.TryGetValue(oldIdentifier.guid, out var guid))
            {
                newIdentifier = new BlueprintIdentifier(guid);
                return true;
            }
            newIdentifier = null;
            return false;
        }
        
        
        public void AddToMapper(string blueprintName, BlueprintIdentifier oldIdentifier)
            => _nameMapper.TryAdd(blueprintName, oldIdentifier.guid);
        
        /// <summary>
        /// This succeeds only when both steps hit. A known name whose legacy guid has no entry in
        /// the guid map returns false with a null identifier.
        /// </summary>
        public bool TryGetBlueprintIdentifier(string blueprintName, out BlueprintIdentifier? newIdentifier)
        {
            if (_nameMapper.TryGetValue(blueprintName, out var guid) && TryGetBlueprintIdentifier(new BlueprintIdentifier(guid), out newIdentifier))
            {
                return true;
            }
            newIdentifier = null;
            return false;
        }
    }
}
