/*
 * Holds what the toolbox needs for one tool. That is the factory blueprint it builds, the item
 * data that sets its priority and display transform, whether it needs internet or a key and at
 * which flag level, and the services it requires. The getters pass these through and return null
 * where the item data or blueprint is missing.
 */
using System.Collections.Generic;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using Sirenix.Serialization;
using UnityEngine;
using _Absorber.Core.Submodules.Primitives;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry {
    [CreateAssetMenu(fileName = "ToolBoxEntry", menuName = "ToolBox/Entry")]
    public class ToolBoxEntrySO : ScriptableObject {
        [SerializeField] private MapLocatableFactoryBlueprint blueprint;
        [field: SerializeField] public bool RequiresInternet { get; private set; }
        [field: SerializeField] public bool RequiresKey { get; private set; } = true;
        [field: SerializeField] public ModuleFlags KeyFlags { get; private set; } = ModuleFlags.Bronze;
        /// <summary>
        /// SerializeReference with Odin serialization keeps each list element's concrete
        /// ServiceDefinition subtype.
        /// </summary>
        [SerializeReference][OdinSerialize] private List<ServiceDefinition> RequireServices = new List<ServiceDefinition>();

        [SerializeField] private ToolBoxItemData itemData;

        public IEnumerable<ServiceDefinition> RequiredServices => RequireServices;

        public ToolBoxItemData GetToolBoxItem() => itemData;

        public MapLocatableFactoryBlueprint GetBlueprint() {
            return blueprint;
        }

        public void SetToolboxItem(ToolBoxItemData data) {
            // Null or destroyed data is ignored, so an existing item is kept rather than cleared.
            if (!data) return;
            itemData = data;
        }

        
        
        public ToolBoxItemData.ToolBoxItemDataRecord? GetItemData() {
            if (!itemData) return null;
            return itemData.GetData();
        }

        public ModelData? GetModelData() {
            if (!blueprint) {
                Debug.LogError($"Blueprint of {name} was null", this);
                return null;
            }
            return blueprint.ModelData;
        }
    }
}
