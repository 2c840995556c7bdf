/*
 * Scene representation of one multi-user session participant, built from a User by Initialize. For
 * the local user the object is deactivated, and a coroutine run through CalnoDex copies the follow
 * target's pose (the cached main camera unless one is set) onto the smooth-sync anchor every
 * frame. For remote users, SetDeviceModel swaps in the device, body and additional-object prefabs
 * whose entries match the user's device model. The user's display name, avatar visibility and name
 * visibility are then applied, and name changes are announced through a serialized UnityEvent.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UtilityBox;

namespace CalriNia.Services.MultiUser
{
    [HelpURL("https://docs.example/pages/Multi+User+Service+Setup#Avatar-Prefab")]
    public class CalriNiaMultiUserAvatar : CalriNiaGUIElement
    {
        #region SerializedFields
        [SerializeField]
        [Header("Components")]
        private TMP_Text _displayNameText;

        [SerializeField] [FormerlySerializedAs("_toggleAvatarButton")]
        private GameObject _avatarNamePanel;

        [SerializeField] private Transform _headAnchor;
        [SerializeField] private Transform _controllerAnchor;
        [SerializeField] private Transform _additionalObjectsAnchor;

        [SerializeField] private Transform _additionalObjectsRelativeAnchor;
        [SerializeField] private Transform _smoothSyncTransformAnchor;
        #endregion // SerializedFields
        #region Public backend fields
        /// <summary>
        /// Each lookup takes the first entry whose Supports accepts the model, so list order
        /// decides between overlapping entries.
        /// </summary>
        public List<DeviceAvatar> _deviceAvatars;
        public List<DeviceAvatar> _bodyAvatars;
        public List<DeviceAvatar> _additionalObjects;
        #endregion // Public backend fields
        #region SerializedFields
        /// <summary>
        /// Raised by SetDisplayName with the new name and this avatar;
        /// ListenToAvatarDisplayNameChange.OnNameChange has a matching signature.
        /// </summary>
        [SerializeField] private NameChangeEvent _onNameChanged;
        #endregion // SerializedFields

        #region SerializedFields - Avatar State Feedback

        [Header("Avatar State Feedback")]
        [SerializeField]
        private Animator _avatarStateFeedbackAnimator;

        [SerializeField]
        private string _stateAllTriggerName = "AvatarActiveStateAll";

        [SerializeField]
        private string _stateControllerTriggerName = "AvatarActiveStateController";

        #endregion // SerializedFields - Avatar State Feedback

        #region Debuging Methods

        [Header("Debug")]
        [FormerlySerializedAs("_associatedUser")]
        [SerializeField]
        private User _user;

        [Header("Debug")]
        [SerializeField]
        private Transform _followTarget;

        [Header("Debug")]
        [SerializeField]
        private AvatarActiveState _avatarActiveState;

        /// <summary>
        /// Instances created by SetDeviceModel; they are destroyed before each rebuild.
        /// </summary>
        GameObject _currentDeviceAvatar;

        GameObject _currentBodyAvatar;
        GameObject _currentAdditionalObject;
        /// <summary>
        /// When set, SetDeviceModel instantiates this under the avatar's own transform instead of
        /// consulting the lists.
        /// </summary>
        GameObject _customAvatarOverwrite;
        [SerializeField]
        DeviceModel dd;
        #endregion
        #region Properties
        public Transform SmoothSyncTransformAnchor
        {
            get => _smoothSyncTransformAnchor;
        }

        public Transform ControllerAnchor
        {
            get => _controllerAnchor;
        }

        public Transform HeadAnchor
        {
            get => _headAnchor;
        }

        public Transform AdditionalObjectsRelativeAnchor
        {
            get => _additionalObjectsRelativeAnchor;
        }
        #endregion

        #region Unity lifecycle

        private void Awake()
        {
            // Looks for a 3D TextMeshPro, including inactive children; if this finds none,
            // Initialize falls back to a TextMeshProUGUI for remote users.
            if (!_displayNameText)
            {
                //Warning: User might have disabled the name prefab
                _displayNameText = GetComponentInChildren<TextMeshPro>(true);
            }
        }

        #endregion
        #region inner methods
        /// <summary>
        /// Builds an avatar from the given user
        /// </summary>
        /// <param name="user">the user for the avatar.</param>
        public void Initialize(User user)
        {
            _user = user;
            if (_user.IsLocalUser)
            {
                // This object is now inactive, so the follow coroutine is started through CalnoDex.
                // StartCoroutine on an inactive GameObject would fail.
                gameObject.SetActive(false);

                // Falls back to the main camera only when nothing was assigned in the inspector.
                if (!_followTarget)
                {
                    _followTarget = CameraCache.Main.transform;
                }

                CalnoDex.RemoteStartCoroutine(FollowTarget());
            }
            else if (!_displayNameText)
            {
                //Warning: User might have disabled the name prefab
                _displayNameText = GetComponentInChildren<TextMeshProUGUI>(true);
            }

            // These calls also run for local users; SetDeviceModel then returns at once, so a
            // local avatar gets no device prefabs.
            SetDisplayName(_user.DisplayName);
            SetDeviceModel(_user.DeviceModel);
            ShowAvatarObject(_user.ShowAvatar);
            ShowAvatarName(_user.ShowAvatarName);
        }

        public void ShowAvatarObject(bool isVisible)
        {
            // The device avatar may not exist yet, so it is checked first; the body avatar lives
            // under the head anchor and is toggled together with it.
            if(_currentDeviceAvatar)
            {
                _currentDeviceAvatar.gameObject.SetActive(isVisible);
            }
            _headAnchor.gameObject.SetActive(isVisible);
            _additionalObjectsAnchor.gameObject.SetActive(isVisible);
        }

        public void ShowAvatarName(bool isVisible)
        {
            _avatarNamePanel.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Changes the prefab used depending on the new device model. Thus it destroys the current avatar prefab and creates a new one.
        /// </summary>
        /// <param name="deviceModel">the new device model of the user.</param>        
        internal void SetDeviceModel(DeviceModel deviceModel)
        {
            if (_user.IsLocalUser)
            {
                return;
            }

            // The previous device, body and additional instances are destroyed before any
            // replacement, so a model with no match leaves none of them.
            if (_currentDeviceAvatar)
            {
                Destroy(_currentDeviceAvatar);
            }            
            if (_currentBodyAvatar)
            {
                Destroy(_currentBodyAvatar);
            }
            if (_currentAdditionalObject)
            {
                Destroy(_currentAdditionalObject);
            }

            // The override short-circuits the lists, so no body avatar or additional object is
            // created alongside it.
            if (_customAvatarOverwrite)
            {
                _currentDeviceAvatar = Instantiate(_customAvatarOverwrite, transform);                
                return;
            }

            DeviceAvatar deviceAvatar = _deviceAvatars.FirstOrDefault(kvp => kvp.Supports(deviceModel));

            // Without a matching device entry, the body and additional-object lists are not
            // consulted either.
            if (deviceAvatar == null)
            {
                return;
            }

            GameObject avatar = deviceAvatar.Avatar;
            if (avatar)
            {
                // Device and body prefabs are both parented to the head anchor, so they follow it
                // and are hidden with it by ShowAvatarObject.
                _currentDeviceAvatar = Instantiate(avatar, _headAnchor);
            }

            DeviceAvatar bodyAvatar = _bodyAvatars.FirstOrDefault(kvp => kvp.Supports(deviceModel));
            if (bodyAvatar != null)
            {
                GameObject body = bodyAvatar.Avatar;
                if (body)
                {
                    _currentBodyAvatar = Instantiate(body, _headAnchor);
                }
            }

            DeviceAvatar additionalObjectContainer = _additionalObjects.FirstOrDefault(container => container.Supports(deviceModel));  
            if(additionalObjectContainer!= null)
            {
                GameObject additionalObject = additionalObjectContainer.Avatar;
                if (additionalObject)
                {
                    _currentAdditionalObject = Instantiate(additionalObject, _additionalObjectsAnchor);

                    // The additional object gets a reference back to this avatar only if it
                    // carries an IPlayerAvatarObject component.
                    _currentAdditionalObject.GetComponent<IPlayerAvatarObject>()?.Initialize(this);
                }
            }
        }
        #endregion
        #region Backend Methods

        /// <summary>
        /// Updates the display name of the user avatar from the given new name.
        /// </summary>
        /// <param name="newName">the new display name.</param>
        public void SetDisplayName(string newName)
        {
            // Also renames the GameObject, so the name Guest becomes User Avatar: "Guest" in the
            // scene hierarchy.
            name = "User Avatar: \"" + newName + "\"";
            if (_displayNameText)
            {
                _displayNameText.text = newName;
            }
            _onNameChanged.Invoke(newName, this);
        }

        #endregion
        #region Helper Methods

        IEnumerator FollowTarget()
        {
            // A destroyed Unity object compares as false, so this loop ends once the avatar is
            // destroyed even though it runs outside the avatar's own coroutines; it waits one
            // frame per pass.
            while (this)
            {
                _smoothSyncTransformAnchor.SetPositionAndRotation(_followTarget.position, _followTarget.rotation);
                yield return null;
            }
        }

        void GetAvatar()
        {
            // Debug lookup of the inspector-set model dd against the device list; the result is
            // logged at error level.
            DeviceAvatar deviceAvatar = _deviceAvatars.FirstOrDefault(container => container.Supports(dd));

            if (deviceAvatar == null)
            {
                Debug.LogError("Avatar Null");
                return;
            }

            Debug.LogError("additionalObjectContainer " + (deviceAvatar.Avatar).name);
        }
        #endregion

        #region Nested Types
        [Serializable]
        class NameChangeEvent : UnityEvent<string, CalriNiaMultiUserAvatar>
        {
        }

        [Serializable]
        class AvatarActiveStateIndicator
        {
            public AvatarActiveState State;
            public GameObject Indicator;
        }

        #endregion
    }
}
