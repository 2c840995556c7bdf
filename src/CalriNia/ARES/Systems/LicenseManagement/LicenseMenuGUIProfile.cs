/*
 * Editor-creatable asset holding the LicenseWindow prefab that LicenseMenuController instantiates
 * when it builds the license window.
 */
using CalriNia.VeldeLin.Core.GUI;

using UnityEngine;


namespace CalriNia.ARES.Systems.LicenseManagement
{
    /// <summary>
    /// ScriptableObject for LicenseMenuGUIProfile
    /// </summary>
    [CreateAssetMenu(fileName = "LicenseMenuGUIProfile.asset", menuName = "CalriNia/ARES/Systems/Licensing/License Menu GUI Profile", order = 10)]
    public class LicenseMenuGUIProfile : BaseCalnoDexGUIProfile
    {
        public LicenseWindow LicenseWindowPrefab;
    }
}
