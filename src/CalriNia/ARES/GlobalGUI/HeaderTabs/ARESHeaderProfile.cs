using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    /// <summary>
    /// These headers are oriented tabwise
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Global GUI/ARES Header Profile", fileName = "ARESHeaderProfile.asset")]
    public class ARESHeaderProfile : BaseCalnoDexGUIProfile
    {

        // --- Common ---
        public GameObject HeaderTabPrefab;

        // --- Tabwise Selection ---
        [FormerlySerializedAs("HeaderTab")] public List<HeaderTabContent> HeaderTabs;
    }
}
