/*
 * Defines a project asset, creatable from the Unity Create menu, whose only added data is the
 * quick access menu prefab reference.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.QuickAccess
{
    [CreateAssetMenu(
        menuName = "CalriNia/ARES/Systems/Hand Menu/Quick Access Menu GUI Profile",
        fileName = "ARESQuickAccessMenuProfile",
        order = 6)]
    public class ARESQuickAccessMenuGUIProfile : BaseCalnoDexGUIProfile
    {
        public GameObject QuickAccessMenuPrefab;
    }
}
