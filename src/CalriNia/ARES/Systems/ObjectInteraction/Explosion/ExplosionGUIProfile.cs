/*
 * Editor-creatable profile asset holding the panel prefab that ExplosionController instantiates in
 * InitializeGUI.
 */
using UnityEngine;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Explosion GUI Profile", fileName = "ExplosionGUIProfile", order = 16)]
    public class ExplosionGUIProfile : BaseCalnoDexGUIProfile
    {
        [Tooltip("Prefab for the GUI panel")]
        public BaseExplosionGUIPanel GUIPrefab;
    }
}
