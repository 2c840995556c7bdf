using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.UserManagement
{
    /// <summary>
    /// A ScriptableObject that holds the prefab of the user management GUI
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/User Management/User Management GUI Profile", 
        fileName = "UserManagementGUIProfile", order = 20)]
    public class UserManagementGUIProfile : BaseCalnoDexGUIProfile
    {
        /// <summary>
        /// Prefab of the account panel, assigned in the asset created from the CalriNia menu.
        /// </summary>
        [Tooltip("The prefab of the User Account Panel")]
        public GameObject UserAccountPanel;
    }
}
