/*
 * A ScriptableObject asset, made from Unity's Create menu, that adds a hand menu prefab and menu
 * anchor to the base GUI profile.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.HandMenu
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Hand Menu/Hand Menu GUI Profile",
        fileName = "ARESHandMenuProfile",
        order = 6)]
    public class HandMenubarGUIProfile : BaseCalnoDexGUIProfile
    {
        public GameObject HandMenuPrefab;
        public GameObject MenuAnchor;
    }
}
