/*
 * A Unity asset, created from the CalriNia asset menu, that holds the types and file settings
 * chosen in the Inspector for user management. The account and credential classes are picked as
 * SystemType values. The MRTK Implements attribute limits their dropdowns to classes that
 * implement ICalriNiaUserAccount and ICalriNiaUserCredentials. Each
 * UserAccountPropertyTypeContainer pairs a property interface with the class that implements it.
 * The properties have private setters, so outside code can only read these choices.
 */
using System.Collections.Generic;

using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserManagementService;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Services.UserManagementService
{
    [CreateAssetMenu(
    menuName = "CalriNia/Services/UserManagement Service/User Management Service Configuration",
    fileName = "CalriNiaUserManagementServiceConfiguration",
    order = 3)]
    public class CalriNiaUserManagementServiceConfiguration : BaseCalriNiaUserManagementServiceConfiguration
    {
        /// <summary>
        /// This stays null until a class is chosen in the Inspector, so readers must handle an
        /// unset type.
        /// </summary>
        [Tooltip("User Account Class that the User Management Services uses.")]
        [Implements(typeof(ICalriNiaUserAccount), TypeGrouping.ByNamespaceFlat)]
        [SerializeField]
        private SystemType _userAccountType = null;
        [Implements(typeof(ICalriNiaUserCredentials), TypeGrouping.ByNamespaceFlat)]
        [Tooltip("The Credential Class that User Accounts use.")]
        [SerializeField]
        private SystemType _credentialType = null;

        public SystemType UserAccountType
        {
            get => _userAccountType;
            private set => _userAccountType = value;
        }

        public SystemType CredentialsType
        {
            get => _credentialType;
            private set => _credentialType = value;
        }

        [SerializeField]
        [Tooltip("The list of all configured User Account Property Classes that a User Accounts has.")]
        private List<UserAccountPropertyTypeContainer> _userAccountProperties;

        public List<UserAccountPropertyTypeContainer> UserAccountProperties
        {
            get => _userAccountProperties; 
            private set => _userAccountProperties = value;
        }

        /// <summary>
        /// These are default file names; a value saved in the asset from the Inspector replaces
        /// them.
        /// </summary>
        public string UserDataFileName = "UserData.hlad";
        public string UserAvatarFileName = "UserAvatar.prefab";
        public string UserAccountIconFileName = "UserAccountIcon.png";

        public PathType UserDataStorageLocation;
    }

    /// <summary>
    /// Marked serializable so Unity can show and store a list of these pairs inside the
    /// configuration asset.
    /// </summary>
    [System.Serializable]
    public class UserAccountPropertyTypeContainer
    {
        [SerializeField]
        [Implements(typeof(ICalriNiaUserAccountProperty), TypeGrouping.ByNamespaceFlat)]
        [Tooltip("The interface type for a ICalriNiaUserAccountProperty.")]
        private SystemType _userAccountPropertyInterfaceType = null;

        /// <summary>
        /// Both fields are filtered only to ICalriNiaUserAccountProperty. Nothing here checks that
        /// this class implements the interface chosen above, so the asset must keep the pair
        /// consistent.
        /// </summary>
        [SerializeField]
        [Tooltip("The type of a class that implements the ICalriNiaUserAccountProperty interface. Has to implement the interface of UserAccountPropertyInterfaceType as well.")]
        [Implements(typeof(ICalriNiaUserAccountProperty), TypeGrouping.ByNamespaceFlat)]
        private SystemType _userAccountPropertyType = null;

        public SystemType UserAccountPropertyInterfaceType { get => _userAccountPropertyInterfaceType; set => _userAccountPropertyInterfaceType = value; }
        public SystemType UserAccountPropertyType { get => _userAccountPropertyType; set => _userAccountPropertyType = value; }
    }
}
