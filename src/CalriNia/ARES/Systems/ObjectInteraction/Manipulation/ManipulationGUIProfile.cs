/*
 * A Unity asset, created from the Create menu, that names the ManipulationPanel prefab for the
 * manipulation GUI.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// GUI Profile for <see cref="ManipulationGUIController"></see>
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationGUIProfile", menuName = "CalriNia/ARES/Systems/Object Interaction/Manipulation GUI Profile", order = 13)]
    public class ManipulationGUIProfile : BaseCalnoDexGUIProfile
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old name GUIPrefab.
        /// </summary>
        [Tooltip("Prefab for the GUI panel")]
        [UnityEngine.Serialization.FormerlySerializedAs("GUIPrefab")] public ManipulationPanel ManipulationPanelPrefab;
    }
}
