/*
 * ScriptableObject asset, created from the editor's Create menu, that supplies the panel prefab
 * the HMD cross-section GUI controller instantiates.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Object Interaction/Cross Section/Cross Section GUI Profile", fileName = nameof(CrossSectionGUIPanelProfile), order = 4)]
    public class CrossSectionGUIPanelProfile : BaseCalnoDexGUIProfile
    {
        [Tooltip("Prefab for the GUI panel")] public CrossSectionPanelGUIElement GUIPrefab;
    }
}
