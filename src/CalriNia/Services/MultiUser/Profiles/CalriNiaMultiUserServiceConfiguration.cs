/*
 * A Unity asset that configures the multi-user service. It holds the service version, session and
 * file-sharing automation flags, avatar prefab and display settings, and references to separate
 * local and cloud network profiles. The runtime-changeable settings go through properties that
 * read and write under one shared lock object, so access from different threads is serialized.
 * RunSanityCheck validates the required references in a fixed order.
 */
using System;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.General;
using UnityEngine;

namespace CalriNia.Services.MultiUser.Profiles
{
    /// <summary>
    /// The profile used for configuring the CalriNia Multi User Service.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Multi-User Service/CalriNiaMultiUserServiceConfiguration",
        fileName = "DefaultCalriNiaMultiUserServiceConfiguration",
        order = 11)]
    [HelpURL(
        "https://wiki.example/wiki/spaces/HLSD/pages/4785191/Multi+User+Service+Setup#General-Service-Configuration-Profile")]
    public class
        CalriNiaMultiUserServiceConfiguration : BaseCalriNiaMultiUserServiceConfiguration
    {
        /// <summary>
        /// One lock guards every lock-protected property here, not only DisplayName, so a setter on
        /// any of them blocks readers of the others while it runs.
        /// </summary>
        private readonly object _nameLock = new object();

        /// <summary>
        /// Defaults to 2.0.0; Version exposes it only as a string.
        /// </summary>
        [Header("General Settings")]
        [SerializeField]
        private ServiceVersion _version = new ServiceVersion(2, 0, 0);

         /// <summary>
         /// Backed by the serialized _autoAcceptSessionJoinRequests field declared below, which is
         /// false in new assets.
         /// </summary>
         public bool AutoAcceptSessionJoinRequests
        {
            get
            {
                lock (_nameLock)
                {
                    return _autoAcceptSessionJoinRequests;
                }
            }
            set
            {
                lock (_nameLock)
                {
                    _autoAcceptSessionJoinRequests = value;
                }
            }
        }

        /// <summary>
        /// Same pattern, backed by _autoRequestSharedFiles, which is also false by default.
        /// </summary>
        public bool AutoRequestSharedFiles
        {
            get
            {
                lock (_nameLock)
                {
                    return _autoRequestSharedFiles;
                }
            }
            set
            {
                lock (_nameLock)
                {
                    _autoRequestSharedFiles = value;
                }
            }
        }

        [Tooltip("Should all session join requests be automatically accepted?")]
        [SerializeField]
        private bool _autoAcceptSessionJoinRequests = false;

        [Tooltip("Should all available shared files be automatically requested as soon as they are available")]
        [SerializeField]
        private bool _autoRequestSharedFiles = false;


        public string Version => _version.ToString();

        [Header("Assets")]
        [Tooltip("The Avatar prefabs for visualizing other users in the session")]
        [SerializeField]
        private CalriNiaMultiUserAvatar _avatarPrefab;

        public CalriNiaMultiUserAvatar AvatarPrefab => _avatarPrefab;

        /// <summary>
        /// The inspector value is the starting name; the DisplayName setter can replace it at
        /// runtime. RunSanityCheck only warns when it is null or whitespace.
        /// </summary>
        [SerializeField]
        private string _displayName = "Sam";

        public string DisplayName
        {
            get
            {
                lock (_nameLock)
                {
                    return _displayName;
                }
            }
            set
            {
                lock (_nameLock)
                {
                    _displayName = value;
                }
            }
        }

        /// <summary>
        /// Without SerializeField, Unity does not save this private field. It starts as true each
        /// time the asset loads and changes only through ShowAvatar.
        /// </summary>
        private bool _showAvatar = true;

        public bool ShowAvatar
        {
            get
            {
                lock (_nameLock)
                {
                    return _showAvatar;
                }
            }
            set
            {
                lock (_nameLock)
                {
                    _showAvatar = value;
                }
            }
        }

        /// <summary>
        /// Like _showAvatar, this field is not serialized and is true by default.
        /// </summary>
        private bool _showAvatarName = true;

        public bool ShowAvatarName
        {
            get
            {
                lock (_nameLock)
                {
                    return _showAvatarName;
                }
            }
            set
            {
                lock (_nameLock)
                {
                    _showAvatarName = value;
                }
            }
        }

        [Header("Platform Settings")]
        [SerializeField]
        [Tooltip("Specific further profile for the local network")]
        private MultiUserLocalProfile multiUserLocalConfig;

        [Tooltip("Specific further profile for the cloud network")]
        [SerializeField]
        private MultiUserCloudProfile multiUserCloudConfig;

        public MultiUserLocalProfile MultiUserLocalConfig => multiUserLocalConfig;

        public MultiUserCloudProfile MultiUserCloudConfig => multiUserCloudConfig;

        /// <summary>
        /// Checks run in order, and the first failing one logs an error and returns false, so later
        /// checks are skipped. Each profile must both be assigned and pass its own RunSanityCheck.
        /// For example, with both profiles valid but no avatar prefab assigned, the result is false
        /// after the fifth check.
        /// </summary>
        public bool RunSanityCheck()
        {
            if (!MultiUserLocalConfig)
            {
                Debug.LogError($"{nameof(MultiUserLocalConfig)} is not referenced!", this);
                return false;
            }

            if (!MultiUserLocalConfig.RunSanityCheck())
            {
                Debug.LogError($"{nameof(MultiUserLocalConfig)} Sanity Check FAILED!", this);
                return false;
            }

            if (!MultiUserCloudConfig)
            {
                Debug.LogError($"{nameof(MultiUserCloudConfig)} is not referenced!", this);
                return false;
            }

            if (!MultiUserCloudConfig.RunSanityCheck())
            {
                Debug.LogError($"{nameof(MultiUserCloudConfig)} Sanity Check FAILED!", this);
                return false;
            }

            if (!AvatarPrefab)
            {
                Debug.LogError($"{nameof(AvatarPrefab)} is not referenced!", this);
                return false;
            }

            // A blank display name is tolerated: it logs a warning and the method still returns
            // true.
            if (String.IsNullOrWhiteSpace(DisplayName))
            {
                Debug.LogWarning($"{nameof(DisplayName)} is empty!", this);
            }

            return true;
        }
    }
}
