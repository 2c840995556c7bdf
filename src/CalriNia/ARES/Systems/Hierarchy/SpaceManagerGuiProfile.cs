using UnityEngine;
using CalriNia.VeldeLin.Core.GUI;

using UtilityBox;


namespace CalriNia.ARES.Systems.Hierarchy
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Space Manager/Space Manager GUI Profile", fileName = "SpaceManagerGuiProfile.asset", order = 7)]
    public class SpaceManagerGuiProfile : BaseCalnoDexGUIProfile
    {
        public SpaceManagerGuiElement SpaceManagerPrefab;

        /// <summary>
        /// Instantiated once per tab. Needs an CalriNiaAction, a TextMeshProUGUI and a HeaderTab on
        /// its root.
        /// </summary>
        public GameObject TabGameObject;
    }
}
