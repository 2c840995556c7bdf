/*
 * Describes a notification as a ScriptableObject asset. It holds the type, whether the panel
 * follows the user's view, an ordered list of buttons, localized header and body strings with
 * runtime format parameters, and an optional icon material. Subclasses fix the type and default
 * button count through InitialType and ButtonCount, and Awake imposes them. ARESNotification reads
 * these properties to build the panel, while callers set the callbacks and parameters at runtime.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.NotificationService;
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Notifications
{
    [Serializable]
    public abstract class BaseARESNotificationContainer : ScriptableObject, ICalriNiaNotificationContainer
    {
        /// <summary>
        /// Awake overwrites this with InitialType, so a value edited in the inspector is replaced.
        /// </summary>
        [SerializeField]
        private NotificationType _notificationType;
        [SerializeField]
        private bool _isGlobal;
        /// <summary>
        /// When true, ARESNotification enables the panel's SolverHandler.
        /// </summary>
        [SerializeField]
        private bool _followUserView;
        /// <summary>
        /// Element order is button order. Subclasses assign callbacks by index, and
        /// ARESNotification creates buttons in this order.
        /// </summary>
        [SerializeField]
        private ARESNotificationButtonContainer[] _buttonContainer;

        [SerializeField]
        private LocalizedString _headerString;
        /// <summary>
        /// Hidden in the inspector and set at runtime through SetHeaderParameters. It is passed
        /// with HeaderLocaID when the title is localized.
        /// </summary>
        [HideInInspector]
        public string[] DynamicHeaderParameters;

        [SerializeField]
        private LocalizedString _bodyString;
        /// <summary>
        /// Set at runtime through SetBodyParameters and passed with BodyLocaID when the body is
        /// localized.
        /// </summary>
        [HideInInspector]
        public string[] DynamicBodyParameters;

        [SerializeField]
        private Material _previewIconMaterial;

        /// <summary>
        /// Each subclass returns a constant type here.
        /// </summary>
        public abstract NotificationType InitialType { get; }
        /// <summary>
        /// The button count used only when Awake must create the array.
        /// </summary>
        public abstract int              ButtonCount { get; }

        public NotificationType NotificationType
        {
            get => _notificationType;
            set => _notificationType = value;
        }

        public bool Global
        {
            get => _isGlobal;
            set => _isGlobal = value;
        }

        public bool FollowUserView
        {
            get => _followUserView;
            set => _followUserView = value;
        }

        public ARESNotificationButtonContainer[] ButtonContainer
        {
            get => _buttonContainer;
            set => _buttonContainer = value;
        }

        public LocalizedString HeaderLocaID
        {
            get => _headerString;
            set => _headerString = value;
        }

        public LocalizedString BodyLocaID
        {
            get => _bodyString;
            set => _bodyString = value;
        }

        public Material PreviewIconMaterial
        {
            get => _previewIconMaterial;
            set => _previewIconMaterial = value;
        }
        
        /// <summary>
        /// The type is always reset, but the array is created only when none exists. For example, a
        /// serialized array of five entries on a confirmation asset keeps five, even though
        /// ButtonCount is 2.
        /// </summary>
        public virtual void Awake()
        {
            _notificationType = InitialType;

            if (_buttonContainer == null)
            {
                _buttonContainer = new ARESNotificationButtonContainer[ButtonCount];
            }
        }

        public void SetHeaderParameters(string[] dynamicParameters)
        {
            // Stores the caller's array reference as is. Set it before the notification is opened,
            // because ARESNotification reads it during InitNotification.
            DynamicHeaderParameters = dynamicParameters;
        }

        public void SetBodyParameters(string[] dynamicParams)
        {
            DynamicBodyParameters = dynamicParams;
        }
    }
}
