using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// GUI profile containing GUI panel reference for the Selection GUI.
    /// </summary>
    [CreateAssetMenu(
    menuName = "CalriNia/ARES/Systems/Object Interaction/Selection GUI Profile",
    fileName = "SelectionGUIProfile",
    order = 14
    )]
    public class SelectionGUIProfile : BaseCalnoDexGUIProfile
    {
        /// <summary>
        /// The panel prefab for the GUI. 
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("GUIPrefab")]
        [Tooltip("Prefab for the GUI panel")]
        public SelectionPanel SelectionPanelPrefab;
    }
}
