/*
 * ScriptableObject asset, created from the CalriNia/ARES editor menu, that supplies the object
 * interaction window prefab through the GUIPrefab override. FormerlySerializedAs lets assets saved
 * with a "_GUIPrefab" field still load into the renamed field.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Object Interaction/Object Interaction GUI Profile", fileName = "ObjectInteractionGUIProfile",
        order = 12)]
    public class ObjectInteractionGUIProfile : MultiPanelWindowGUIProfile<ObjectInteractionMode>
    {
        /// <summary>
        /// Repository of the profile - used by the mediator to instantiate the GUI.
        /// </summary>
        public override MultiPanelWindowGUIElement<ObjectInteractionMode> GUIPrefab => _ObjectInteractionPanelPrefab;

        [FormerlySerializedAs("_GUIPrefab")] [SerializeField]
        private ObjectInteractionPanel _ObjectInteractionPanelPrefab;
    }
}
