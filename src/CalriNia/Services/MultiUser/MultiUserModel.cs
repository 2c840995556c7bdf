/*
 * Holds the observable multi-user state. The display and file-sharing toggles raise change
 * notifications through SetProperty, while mode, connection state and role change only through the
 * Update methods. UpdateConnectionState stores the new state and calls UpdateRole, which derives
 * the role from mode and connection state, plus Photon's master-client flag in cloud mode.
 * UpdateRole starts the sub-service registry as host or client when the role changes, and notifies
 * the service either way. UpdateMode records the previous mode in LastMode and notifies the
 * service, but does not recompute the role.
 */
namespace CalriNia.Services.MultiUser
{
    using System.Collections.Generic;
    using CalriNia.VeldeLin.Core.Application;
    using Peppermint.DataBinding;
    using global::Photon.Pun;
    using Zenject;

    public class MultiUserModel : BindableObject
    {
        private bool          _isAvatarVisible;
        private bool          _isAvatarNameVisible;
        private bool          _isAutoShareFilesEnabled;
        private bool          _isAutoReceiveFilesEnabled;
        private MultiUserRole _role;

        public MultiUserMode LastMode;
        private MultiUserMode _mode;


        /// <summary>
        /// int.MinValue marks that no connection id has been assigned yet; UpdateLocalConnectionId
        /// overwrites it without any check.
        /// </summary>
        private int _localConnectionId = int.MinValue;
        private ConnectionState _connectionState;

        /// <summary>
        /// Filled by Zenject injection; the Update methods use it to call back into the service.
        /// </summary>
        [Inject] private readonly MultiUserService _service;


        public bool IsAvatarVisible
        {
            get => _isAvatarVisible;
            set => SetProperty(ref _isAvatarVisible, value, nameof(IsAvatarVisible));
        }

        public bool IsAvatarNameVisible
        {
            get => _isAvatarNameVisible;
            set => SetProperty(ref _isAvatarNameVisible, value, nameof(IsAvatarNameVisible));
        }


        public bool IsAutoShareFilesEnabled
        {
            get => _isAutoShareFilesEnabled;
            set => SetProperty(ref _isAutoShareFilesEnabled, value, nameof(IsAutoShareFilesEnabled));
        }

        public bool IsAutoReceiveFilesEnabled
        {
            get => _isAutoReceiveFilesEnabled;
            set => SetProperty(ref _isAutoReceiveFilesEnabled, value, nameof(IsAutoReceiveFilesEnabled));
        }

        /// <summary>
        /// Session status depends on both mode and state: Local with ConnectedAsClient is in
        /// session, Cloud with ConnectedAsHost is not, and Uninitialized never is.
        /// </summary>
        public bool IsInSession
        {
            get
            {
                bool isInSession = false;
                switch (_mode)
                {
                    case MultiUserMode.Local:
                    {
                        isInSession = _connectionState == ConnectionState.ConnectedAsHost
                                      || _connectionState == ConnectionState.ConnectedAsClient;
                        break;
                    }

                    case MultiUserMode.Cloud:
                    {
                        isInSession = _connectionState == ConnectionState.CloudInSession;
                        break;
                    }
                }

                return isInSession;
            }
        }

        public bool IsHost => _role == MultiUserRole.Host;

        /// <summary>
        /// NotInSession counts as neither host nor client.
        /// </summary>
        public bool IsClient => !IsHost && _role != MultiUserRole.NotInSession;


        /// <summary>
        /// Reads the current mode and state, so a mode change shows up in the role only once
        /// UpdateRole runs again.
        /// </summary>
        private MultiUserRole GetMultiUserRole()
        {
            var role = MultiUserRole.NotInSession;
            switch (Mode)
            {
                case MultiUserMode.Uninitialized:
                {
                    role = MultiUserRole.NotInSession;
                    break;
                }

                case MultiUserMode.Local:
                {
                    role = GetLocalRole();
                    break;
                }

                case MultiUserMode.Cloud:
                {
                    role = GetCloudRole();
                    break;
                }
            }

            return role;
        }

        private MultiUserRole GetLocalRole()
        {
            var role = MultiUserRole.NotInSession;
            switch (_connectionState)
            {
                case ConnectionState.ConnectedAsHost:
                {
                    role = MultiUserRole.Host;
                    break;
                }
                case ConnectionState.ConnectedAsClient:
                {
                    role = MultiUserRole.Client;
                    break;
                }
            }

            return role;
        }

        /// <summary>
        /// Outside CloudInSession the role is NotInSession whatever Photon's master-client flag
        /// says; inside it, the master client is Host and every other peer is Client.
        /// </summary>
        private MultiUserRole GetCloudRole()
        {
            var role = MultiUserRole.NotInSession;
            if (ConnectionState == ConnectionState.CloudInSession)
            {
                if (PhotonNetwork.IsMasterClient)
                {
                    role = MultiUserRole.Host;
                }
                else if (!PhotonNetwork.IsMasterClient)
                {
                    role = MultiUserRole.Client;
                }
            }

            return role;
        }

        public bool IsLocalSession => _mode == MultiUserMode.Local;

        public bool IsCloudSession => _mode == MultiUserMode.Cloud;



        /// <summary>
        /// Local sessions always give the host id 0, cloud sessions ask the current Photon room for
        /// its master client, and int.MinValue stands for no mode.
        /// </summary>
        public int HostId
        {
            get
            {
                int id = int.MinValue;
                switch (_mode)
                {
                    case MultiUserMode.Uninitialized:
                    {
                        id = int.MinValue;
                        break;
                    }

                    case MultiUserMode.Local:
                    {
                        id = 0;
                        break;
                    }

                    case MultiUserMode.Cloud:
                    {
                        id = PhotonNetwork.CurrentRoom.MasterClientId;
                        break;
                    }
                }

                return id;
            }
        }

        public MultiUserRole Role => _role;
        public MultiUserMode Mode => _mode;
        public ConnectionState ConnectionState => _connectionState;
        public int LocalConnectionId => _localConnectionId;

        /// <summary>
        /// Readonly reference: UpdateLocalIpAddresses refills this same list, so anyone holding it
        /// sees the new contents.
        /// </summary>
        public readonly List<SerializedIpAddress> LocalIpAddresses = new List<SerializedIpAddress>();

        [Inject]
        public UserRegistry UserRegistry { get; }

        [Inject]
        public NetworkReferenceRegistry   NetworkReferenceRegistry { get; }
        public           MultiUserService MultiUserService         => _service;


        public bool IsClosingSession { get; set; }
        public bool IsPhotonConnectionLost { get; set; }

        public void UpdateLocalConnectionId(int newId)
        {
            _localConnectionId = newId;
        }

        public void UpdateConnectionState(ConnectionState newState)
        {
            // An unchanged state returns here, so neither the role update nor the service
            // notification runs.
            if (_connectionState == newState)
            {
                CalnoDex.DebugLog("Connection State not changed.", this);
                return;
            }

            CalnoDex.DebugLog($"Connection State changed: old: {_connectionState}, new: {newState}", this);
            _connectionState = newState;
            UpdateRole();
        }

        public void UpdateRole()
        {
            var newRole = GetMultiUserRole();
            CalnoDex.DebugLog($"New Role: {newRole}, (old: {_role})", this);
            // The service is notified whether or not the role changed, but sub-services are
            // started only when it actually changes.
            if (_role == newRole)
            {
                _service.OnConnectionStateChanged();
                return;
            }
            
            ChangeRole(newRole);
            _service.OnConnectionStateChanged();
        }

        private void ChangeRole(MultiUserRole newRole)
        {
            _role          = newRole;
            var subServices = _service.SubServiceRegistry;
            // A change to NotInSession stores the role without calling the registry.
            switch (_role)
            {
                case MultiUserRole.Client:
                {
                    subServices.StartAsClient();
                    break;
                }
                case MultiUserRole.Host:
                {
                    subServices.StartAsHost();
                    break;
                }
            }
        }

        public void UpdateMode(MultiUserMode newMode)
        {
            if (_mode == newMode)
            {
                return;
            }
            // LastMode is written only when the mode actually changes, so it holds the mode that
            // was in force just before the latest switch.
            LastMode = _mode;
            switch (newMode)
            {
                case MultiUserMode.Local:
                {
                    _mode = MultiUserMode.Local;
                    break;
                }

                case MultiUserMode.Cloud:
                {
                    _mode = MultiUserMode.Cloud;
                    break;
                }

                case MultiUserMode.Uninitialized:
                {
                    _mode = MultiUserMode.Uninitialized;
                    break;
                }
            }
            _service.OnModeChanged();
        }

        /// <summary>
        /// Copies the entries instead of keeping the caller's list; a null argument throws after
        /// the existing list has already been cleared.
        /// </summary>
        public void UpdateLocalIpAddresses(List<SerializedIpAddress> localIps)
        {
            LocalIpAddresses.Clear();
            localIps.ForEach(ip =>
                             {
                                 LocalIpAddresses.Add(ip);
                             });
        }
    }
}
