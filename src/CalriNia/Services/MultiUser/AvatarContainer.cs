/*
 * Serializable inspector pairing of an avatar GameObject with the GUIPlatformParameters it applies
 * to, exposed through read-only properties.
 */
using CalriNia.VeldeLin.Utilities;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using JetBrains.Annotations;
using System;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    [Serializable]
    public class AvatarContainer
    {
        #region SerializedFields        
        [SerializeField]
        private GUIPlatformParameters _platforms;

        [SerializeField]
        private GameObject _avatar;
        #endregion // SerializedFields

        #region Properties
        public GameObject Avatar => _avatar;
        public GUIPlatformParameters Platforms => _platforms;
        #endregion // Properties
    }

}
