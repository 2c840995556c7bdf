/*
 * Keeps the user registry of a multi-user session in step between host and clients, and spawns one
 * avatar per registered user. A client sends its name and device model to the host. The host
 * creates the user and avatar and issues a network id. It replies to the requester with that
 * user's id and the existing users, then announces the newcomer to everyone else. Incoming
 * commands are bound by byte value to handlers, which read typed args from the command bytes and
 * then switch to Unity's main thread to create or destroy avatars. The args classes and User share
 * one wire pattern: ToBytes concatenates fields, and FromBytes reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// This service is responsible for local user management.
    /// All actions that concern the user registry will take place here.
    /// </summary>
    public class LocalUserSyncSubService : BaseSubService
    {
        /// <summary>
        /// Every user sync command here goes over the reliable channel, so registration, removal
        /// and name changes are not sent unreliably.
        /// </summary>
        public override bool UsesUnreliableChannel => false;
        
        /// <summary>
        /// Evaluated through Service on every access, so all methods here always work on whatever
        /// registry the service currently holds.
        /// </summary>
        private UserRegistry _userRegistry => Service.UserRegistry;
        
        /// <summary>
        /// Flag indicating whether another user is disconnecting. Multi-User methods are locked until this has completed so as not to interfere.
        /// </summary>
        private bool _isLeaving = false;

        public LocalUserSyncSubService(MultiUserService service) : base(service)
        {
        }

        /// <summary>
        /// Binds each UserSyncCommands value, converted to a byte, to its handler. The byte must
        /// equal the CommandIndex that the senders in this class put on their ReliableOutCommand,
        /// or the command reaches no handler. Convert.ToByte throws for enum values above 255.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Sent by clients to the host; the handler returns at once when this instance is not
            // the host.
            BaseInCommand registrationComIn = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(UserSyncCommands.RegisterAsNewUser),
                CommandAction = CommandHandler_ReceivedRegistrationCommand
            };
            AddCommand(registrationComIn);

            BaseInCommand registrationDone = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(UserSyncCommands.RegistrationDone),
                CommandAction = CommandHandler_RegistrationDone
            };
            AddCommand(registrationDone);

            BaseInCommand userAdded = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(UserSyncCommands.UserAdded),
                CommandAction = CommandHandler_UserAdded
            };
            AddCommand(userAdded);

            BaseInCommand userRemoved = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(UserSyncCommands.UserRemoved),
                CommandAction = CommandHandler_UserRemoved
            };
            AddCommand(userRemoved);

            BaseInCommand newDisplayName = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(UserSyncCommands.NewDisplayName),
                CommandAction = CommandHandler_NewDisplayName
            };
            AddCommand(newDisplayName);
        }

        #region activation

        /// <summary>
        /// Called once after starting as Host.
        /// </summary>
        public async void RegisterAsHost()
        {
            // Moves the rest of the method onto the main thread, which Instantiate requires.
            // Because the method is async void, the caller returns before the host avatar exists.
            await UniTask.SwitchToMainThread();
            CalriNiaMultiUserAvatar hostAvatar = Object.Instantiate(Service.AvatarPrefab, Service.AppWorld);
            GameObject hostAvatarGameObject = hostAvatar.SmoothSyncTransformAnchor.gameObject;
            CalnoDex.DebugLog("Registering as Host", this);
            // The host issues its own avatar network id here. Clients instead receive theirs from
            // the host in RegistrationDone and register it with RegisterNewNetworkReference.
            uint hostAvatarNetId = NetworkReferenceRegistry.GetNewNetworkReference(hostAvatarGameObject);
            // The host's user id is its own connection id, and the true passed below marks this as
            // the local user.
            int hostUserId = Service.LocalConnectionId;
            User hostUser = new User(Service, true, hostUserId, Service.DisplayName, hostAvatarNetId, hostAvatar, Service.DeviceModel);
            _userRegistry.AddUser(hostUser);
            hostAvatar.Initialize(hostUser);
            // Runs only after the host user is in the registry, so the state update sees a
            // registry that already contains the host.
            UpdateUserState();
            Transform playerAnchor = hostAvatar.SmoothSyncTransformAnchor.transform;
            // Only the local user's avatar anchor is driven this way. Remote avatars in this class
            // are only registered under their network id.
            Service.TransformSync.StartMovingSmooth(playerAnchor);
        }

        /// <summary>
        /// Called once after starting as client.
        /// </summary>
        public void RegisterAsClient()
        {
            // Registration is only a request. Nothing enters the local registry until the host
            // answers with RegistrationDone, which is handled in CommandHandler_RegistrationDone.
            var registrationArgs = new RegisterUserArgs(Service.DisplayName, Service.DeviceModel);
            int hostId = Service.HostId;
            UserSyncCommands registrationCommand = UserSyncCommands.RegisterAsNewUser;
            // Addressed only to the host. The host uses the sender's connection id as the new user
            // id and issues the avatar network id.
            var regOut = new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(registrationCommand),
                CommandArgs = registrationArgs,
                ReceiverIds = new[] { hostId }
            };
            CalnoDex.DebugLog($"{Role} sending RegisterAsNewUser request. HostId: {hostId}", this);
            regOut.Send();
        }

        /// <summary>
        /// Shared tail of host and client registration. It tells controller sharing that
        /// registration is done, only if that sub-service is running, then notifies the service.
        /// </summary>
        private void UpdateUserState()
        {
            ControllerSharingSubService controllerSharing = Service.ControllerSharing;
            if (controllerSharing.IsRunning)
            {
                controllerSharing.UpdateUserRegistrationDone();
            }
            
            Service.OnReceivedUserState();
        }

        #endregion

        #region deactivation
        /// <summary>
        /// Stops the registry and destroys avatars.
        /// </summary>
        protected override async void Stop()
        {
            // Object.Destroy must run on the main thread. Avatars are destroyed before the
            // registry is cleared, because the registry is the list walked to find them.
            await UniTask.SwitchToMainThread();
            foreach (var user in _userRegistry.Users)
            {
                // Unity's object truth test skips avatars that are null or already destroyed.
                if (user.Avatar)
                {
                    Object.Destroy(user.Avatar.gameObject);
                }
            }

            _userRegistry.Clear();
            base.Stop();
        }
        #endregion

        #region customization

        /// <summary>
        /// Renames the local user, which the DisplayName setter also pushes to its avatar, then
        /// broadcasts the change only when in a session. Before the local user is registered, the
        /// change is dropped and nothing is sent.
        /// </summary>
        public virtual void ChangeDisplayName(string newName)
        {
            int userId = Service.LocalConnectionId;
            if (!_userRegistry.TryGetUser(userId, out var localUser))
            {
                return;
            }
            localUser.DisplayName = newName;
            
            if (!Service.IsInSession)
            {
                return;
            }
            
            // Local listeners hear of the change before the command goes out to others.
            OnClientDisplayNameChanged(localUser);
            SendDisplayNameChangedCommand(newName);
        }

        /// <summary>
        /// Sets the flag on every registered user, including the local one; each User setter
        /// forwards the value to its own avatar.
        /// </summary>
        public void UpdateIsAvatarVisible(bool isAvatarVisible)
        {
            foreach (var user in _userRegistry.Users)
            {
                user.ShowAvatar = isAvatarVisible;
            }
        }

        /// <summary>
        /// Same pattern as UpdateIsAvatarVisible, applied to the name label.
        /// </summary>
        public void UpdateIsAvatarNameVisible(bool isAvatarNameVisible)
        {
            foreach (var user in _userRegistry.Users)
            {
                user.ShowAvatarName = isAvatarNameVisible;
            }
        }

        private void SendDisplayNameChangedCommand(string newName)
        {
            DisplayNameChangedArgs displayNameChangedArgs = new DisplayNameChangedArgs(Service.LocalConnectionId, newName);
            // Receivers come from Service.GetAllOtherUserIds. When the host receives this from a
            // client, CommandHandler_NewDisplayName relays it to everyone but the sender.
            int[] receiverIds = Service.GetAllOtherUserIds();
            UserSyncCommands newDisplayNameCommand = UserSyncCommands.NewDisplayName;
            var displayNameChangedAction = new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(newDisplayNameCommand),
                CommandArgs = displayNameChangedArgs,
                ReceiverIds = receiverIds
            };
            displayNameChangedAction.Send();
        }

        #endregion

        /// <summary>
        /// Host-only. It checks that the id is registered, then closes that connection and reports
        /// the disconnect to the service. The registry itself is not changed in this method.
        /// </summary>
        public virtual void KickUser(User user)
        {
            if (!Service.IsHost)
            {
                Service.DebugLogWarning("Only Host/Master can kick users");
                return;
            }

            int userId = user.UserId;
            // The lookup is by UserId alone, so any User object carrying a registered id passes.
            if (!_userRegistry.TryGetUser(userId, out var _))
            {
                string debugMessage = $"Failed to kick user, user {userId} not registered!";
                Service.DebugLogWarning(debugMessage);
                return;
            }

            Service.NetworkConnectionRegistry.CloseConnection(userId);
            Service.UpdateClientDisconnectedFromHost(userId);
        }
        
        /// <summary>
        /// Runs one departure at a time. If another leave is in progress, it waits until _isLeaving
        /// clears, then claims the flag and clears it again on every return path.
        /// </summary>
        public async UniTask UpdateUserLeftSession(int userId)
        {
            if (_isLeaving)
            {
                // WaitUntil checks the predicate in the Update player loop, so this resumes on a
                // later frame.
                await UniTask.WaitUntil(() => !_isLeaving, PlayerLoopTiming.Update);
            }

            CalnoDex.DebugLog($"User {userId} left session", this);
            _isLeaving = true;

            // An id that is not registered, for example one already removed, ends here and no
            // other sub-service is touched.
            if (!_userRegistry.TryGetUser(userId, out _))
            {
                _isLeaving = false;
                return;
            }

            // Order matters: the user and avatar go first, then reference sync, file sharing and
            // controller sharing drop their state for this id.
            await RemoveUser(userId);

            Service.ReferenceRegistrySync.RemoveUser(userId);
            FileSharing.UpdateUserLeftSession(userId);
            ControllerSharing.UpdateUserLeftSession(userId);

            // Only the host broadcasts the removal; a client that reaches this point has only
            // updated its own state.
            if (!(Service.ConnectionState == ConnectionState.ConnectedAsHost))
            {
                _isLeaving = false;
                return;
            }
            
            // The flag clears only after sending, so a queued leave cannot start before this one's
            // broadcast is out.
            SendUserLeftSessionCommand(userId);
            _isLeaving = false;
        }
        
        /// <summary>
        /// Tells the remaining users to remove connectionId. They handle it in
        /// CommandHandler_UserRemoved, which calls RemoveUser but neither takes _isLeaving nor
        /// notifies the other sub-services.
        /// </summary>
        private void SendUserLeftSessionCommand(int connectionId)
        {
            UserRemovedArgs userLeftArgs = new UserRemovedArgs(connectionId);
            int[] receiverIds = Service.GetAllOtherUserIds();
            UserSyncCommands userRemovedCommandIndex = UserSyncCommands.UserRemoved;
            var userLeftSessionAction = new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(userRemovedCommandIndex),
                CommandArgs = userLeftArgs,
                ReceiverIds = receiverIds
            };
            CalnoDex.DebugLog("Sending user left session command...", this);
            userLeftSessionAction.Send();
        }
        
        /// <summary>
        /// Removes the user from the registry and destroys associated avatar
        /// </summary>
        /// <param name="userId"> The user id of the user that needs to be removed </param>
        private async UniTask RemoveUser(int userId)
        {
            CalnoDex.DebugLog($"Removing user with id: {userId}.", this);

            // An unknown id is logged as an error and nothing is removed.
            if (!_userRegistry.TryGetUser(userId, out var user))
            {
                CalnoDex.DebugLogError($"No user in registry with id {userId}", this);
                return;
            }

            User hostUser = _userRegistry.HostUser;
            // Equals compares user ids only, so isHost is true whenever the removed id matches the
            // registry's host user, even for a different instance.
            var isHost = user.Equals(hostUser);

            // The avatar is destroyed and its network reference dropped while the user still holds
            // it; the registry entry is removed only after that.
            await DestroyAvatar(user);
            _userRegistry.RemoveUser(user);

            // OnClientLeftSession fires for every non-host user, and for the host too only in a
            // cloud session.
            if (!isHost || Service.IsCloudSession)
            {
                Service.OnClientLeftSession(user);
            }
        }
        
        private async UniTask DestroyAvatar(User user)
        {
            // The switch is needed before touching Unity objects, because callers such as the
            // command handlers do not switch first.
            await UniTask.SwitchToMainThread();
            CalnoDex.DebugLog($"Destroying avatar for user {user}", this);

            // A user with no live avatar leaves the network reference registry untouched.
            if (!user.Avatar) return;
            GameObject avatarGameObject = user.Avatar.gameObject;
            // Removed from the reference registry before destruction, so the network id no longer
            // maps to the object being destroyed.
            NetworkReferenceRegistry.RemoveGameObject(avatarGameObject);
            Object.Destroy(avatarGameObject);
        }
        
        /// <summary>
        /// Client side of the handshake. The args are read before the thread switch. The local
        /// avatar is then spawned under the network id the host issued, and the local user is added
        /// with the user id the host chose.
        /// </summary>
        private async void CommandHandler_RegistrationDone(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received registration done command.", this);
            RegistrationDoneArgs args = serializationProvider.ReadSynchronizable<RegistrationDoneArgs>(ref command.Bytes);
            await UniTask.SwitchToMainThread();
            CalriNiaMultiUserAvatar avatar = Object.Instantiate(Service.AvatarPrefab, Service.AppWorld);
            GameObject avatarGameObject = avatar.SmoothSyncTransformAnchor.gameObject;
            CalnoDex.DebugLog("Registering network ids...", this);
            NetworkReferenceRegistry.RegisterNewNetworkReference(avatarGameObject, args.AvatarNetworkId);
            
            // The display name comes from the local service, because the host's reply carries no
            // name for the requester.
            User localUser = new User(Service, true, args.UserId, Service.DisplayName, args.AvatarNetworkId, avatar, Service.DeviceModel);
            _userRegistry.AddUser(localUser);
            avatar.Initialize(localUser);
            Service.TransformSync.StartMovingSmooth(avatar.SmoothSyncTransformAnchor.transform);

            // The host already leaves the requester out of CurrentUsers. Filtering again stops the
            // local user from being spawned twice if it were ever included.
            var otherUsers = args.CurrentUsers.Where(u => u.UserId != args.UserId).ToList();
            SpawnOtherUsers(otherUsers);

            // Runs last, once the local user and all existing users are in the registry.
            UpdateUserState();
        }

        /// <summary>
        /// Must run on the main thread; its only caller has already switched. Each deserialized
        /// user carries only an id, name, network id and device model, so it gets a fresh avatar
        /// registered under its network id.
        /// </summary>
        private void SpawnOtherUsers(List<User> otherUsers)
        {
            CalnoDex.DebugLog("Spawning other users", this);
            foreach (var user in otherUsers)
            {
                CalriNiaMultiUserAvatar avatar = Object.Instantiate(Service.AvatarPrefab, Service.AppWorld);
                GameObject avatarGameObject = avatar.SmoothSyncTransformAnchor.gameObject;
                uint avatarNetworkId = user.AvatarNetworkId;
                CalnoDex.DebugLog($"Registering network id for user {user}", this);
                NetworkReferenceRegistry.RegisterNewNetworkReference(avatarGameObject, avatarNetworkId);
                // The deserialized user is rebuilt rather than added. Its service and avatar are
                // unset, and setters such as DisplayName call into the avatar.
                var newUser = new User(Service, false, user.UserId, user.DisplayName, avatarNetworkId, avatar, user.DeviceModel);
                
                _userRegistry.AddUser(newUser);
                avatar.Initialize(newUser);
            }
        }
        
        private async void CommandHandler_UserRemoved(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            // Reads the removed id and passes it to RemoveUser, whose DestroyAvatar call moves to
            // the main thread; an unknown id is only logged there.
            UserRemovedArgs removedArgs = serializationProvider.ReadSynchronizable<UserRemovedArgs>(ref command.Bytes);
            var userId = removedArgs.UserID;
            CalnoDex.DebugLog($"Received User Removed command for user {userId}", this);
            await RemoveUser(userId);
        }

        private async void CommandHandler_UserAdded(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received added user command", this);
            UserAddedArgs userAddedArgs = serializationProvider.ReadSynchronizable<UserAddedArgs>(ref command.Bytes);
            // The host already leaves the new user out of the receiver list. This check also keeps
            // a notice carrying the local id from creating a second local avatar.
            if (userAddedArgs.UserID == Service.LocalConnectionId)
            {
                return;
            }
            await UniTask.SwitchToMainThread();
            CalriNiaMultiUserAvatar avatar = Object.Instantiate(Service.AvatarPrefab, Service.AppWorld);
            CalnoDex.DebugLog("Registering network id for avatar...", this);
            GameObject avatarGameObject = avatar.SmoothSyncTransformAnchor.gameObject;
            uint avatarNetworkId = userAddedArgs.AvatarNetworkID;
            NetworkReferenceRegistry.RegisterNewNetworkReference(avatarGameObject, avatarNetworkId);
            
            // Added as a non-local user under the host-issued network id, so this avatar maps to
            // the same reference the host registered.
            User addedUser = new User(Service, false, userAddedArgs.UserID, userAddedArgs.DisplayName, userAddedArgs.AvatarNetworkID, avatar, userAddedArgs.DeviceModel);
            _userRegistry.AddUser(addedUser);
            avatar.Initialize(addedUser);
            
            Service.OnClientJoinedSession(addedUser);
        }

        /// <summary>
        /// Host side of the handshake, in this order: check the sender, build the avatar and user,
        /// notify the service, reply to the requester, then announce the newcomer to everyone else.
        /// </summary>
        private async void CommandHandler_ReceivedRegistrationCommand(BinarySerializationProvider serializationProvider, BaseInCommand registrationRequest)
        {
            CalnoDex.DebugLog("Received registration request.", this);
            if (!Service.IsHost)
            {
                return;
            }

            // A sender without a known persistent id is logged and dropped before its payload is
            // even read.
            if (!Service.CheckIfPersistentIdExists(registrationRequest.SenderId))
            {
                var debugMessage = $"Could not find connection for {registrationRequest.SenderId} " +
                    $"-> Assuming malicious -> ignored";
                Service.DebugLogError(debugMessage);
                return;
            }

            CalnoDex.DebugLog("Registering new user...", this);
            RegisterUserArgs registrationArgs = serializationProvider.ReadSynchronizable<RegisterUserArgs>(ref registrationRequest.Bytes);
            await UniTask.SwitchToMainThread();
            CalriNiaMultiUserAvatar avatar = Object.Instantiate(Service.AvatarPrefab, Service.AppWorld);
            GameObject avatarGameObject = avatar.SmoothSyncTransformAnchor.gameObject;
            // The host is the only source of avatar network ids. A new one is issued here, sent
            // back, and registered with the same value by every client.
            uint avatarNetworkId = NetworkReferenceRegistry.GetNewNetworkReference(avatarGameObject);

            // The new user's id is the sender's connection id, so later commands from that
            // connection match this user through SenderId.
            User newUser = new User(Service, false, registrationRequest.SenderId, registrationArgs.DisplayName, avatarNetworkId, avatar, registrationArgs.DeviceModel);
            _userRegistry.AddUser(newUser);
            avatar.Initialize(newUser);
            Service.OnClientJoinedSession(newUser);
            int senderId = registrationRequest.SenderId;
            // The reply is built after AddUser, so the registry already holds the newcomer;
            // SendRegistrationOkResponse filters it back out.
            SendRegistrationOkResponse(senderId, avatarNetworkId);

            UserAddedArgs userAddedArgs = new UserAddedArgs()
            {
                UserID = senderId,
                AvatarNetworkID = avatarNetworkId,
                DisplayName = registrationArgs.DisplayName,
                DeviceModel = registrationArgs.DeviceModel
            };
            SendUserAddedCommand(senderId, userAddedArgs);
        }
        
        private void SendUserAddedCommand(int senderId, UserAddedArgs userAddedArgs)
        {
            // Leaves out the newcomer, who learns of the others from RegistrationDone instead. For
            // example, other ids {2,3,5} with sender 5 give receivers {2,3}.
            int[] receiverIds = Service.GetAllOtherUserIds().Where(id => id != senderId).ToArray();
            UserSyncCommands userAddedCommand = UserSyncCommands.UserAdded;
            var userAddedAction = new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(userAddedCommand),
                CommandArgs = userAddedArgs,
                ReceiverIds = receiverIds
            };
            CalnoDex.DebugLog("Sending user added command...", this);
            userAddedAction.Send();
        }

        private void SendRegistrationOkResponse(int senderId, uint avatarNetworkId)
        {
            // The host's own user is included, so the newcomer spawns the host's avatar too. The
            // newcomer is excluded because it builds itself from UserId and AvatarNetworkId.
            User[] users = _userRegistry.Users.Where(u => u.UserId != senderId).ToArray();
            RegistrationDoneArgs args = new RegistrationDoneArgs(senderId, avatarNetworkId, users);
            UserSyncCommands command = UserSyncCommands.RegistrationDone;
            var registrationComOut = new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(command),
                CommandArgs = args,
                ReceiverIds = new[] { senderId }
            };
            CalnoDex.DebugLog("Sending successful registration response.", this);
            registrationComOut.Send();
        }
        
        /// <summary>
        /// Accepts a rename only from the named user itself or, on a client, from the host relaying
        /// it; anything else is logged and dropped.
        /// </summary>
        private void CommandHandler_NewDisplayName(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received new display name command.", this);
            DisplayNameChangedArgs displayNameChangedArgs = serializationProvider.ReadSynchronizable<DisplayNameChangedArgs>(ref command.Bytes);
            // Example: on client 3, a command from host 1 naming user 2 passes because it is
            // relayed. On the host, a command from user 2 naming user 4 fails both tests.
            bool isRelayedByHost = Service.ConnectionState != ConnectionState.ConnectedAsHost && command.SenderId == Service.HostId;
            if (displayNameChangedArgs.UserID != command.SenderId && !isRelayedByHost)
            {
                CalnoDex.DebugLogError($"User {command.SenderId} may not change the display name of user {displayNameChangedArgs.UserID}!", this);
                return;
            }

            if (!_userRegistry.TryGetUser(displayNameChangedArgs.UserID, out var localUser))
            {
                CalnoDex.DebugLogError($"No user registered with id {displayNameChangedArgs.UserID}!", this);
                return;
            }

            // The setter also updates the avatar's label before listeners are told.
            localUser.DisplayName = displayNameChangedArgs.NewDisplayName;
            OnClientDisplayNameChanged(localUser);

            // The host forwards the same args to everyone but the sender, which is why clients
            // must accept the host as sender for other ids.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                int[] receiverIds = Service.GetAllOtherUserIds().Where(id => id != command.SenderId).ToArray();
                UserSyncCommands newDisplayNameCommand = UserSyncCommands.NewDisplayName;
                var displayNameChangedAction = new ReliableOutCommand(this)
                {
                    CommandIndex = Convert.ToInt32(newDisplayNameCommand),
                    CommandArgs = displayNameChangedArgs,
                    ReceiverIds = receiverIds
                };
                CalnoDex.DebugLog("Sending display name updated...", this);
                displayNameChangedAction.Send();
            }
        }
    }

    /// <summary>
    /// Sent when a new instance attempts to connect to a session in order to "register"
    /// </summary>
    public class RegisterUserArgs : ISynchronizable
    {
        public string DisplayName;
        public DeviceModel DeviceModel;

        /// <summary>
        /// Empty constructor for instances whose fields FromBytes fills afterwards.
        /// </summary>
        public RegisterUserArgs()
        {
        }

        public RegisterUserArgs (string displayName, DeviceModel deviceModel)
        {
            DisplayName = displayName;
            DeviceModel = deviceModel;
        }

        /// <summary>
        /// Field order is the wire format, name then device model, and FromBytes reads in exactly
        /// that order.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] displayNameBytes = serializationProvider.ToBytes(DisplayName);
            byte[] deviceModelBytes = serializationProvider.ToBytes(DeviceModel);
            ByteBuffer buffer = new ByteBuffer(displayNameBytes, deviceModelBytes);
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            DisplayName = serializationProvider.ReadString(ref bytes);
            // The enum is read through ReadEnum to match the ToBytes(DeviceModel) write.
            DeviceModel = serializationProvider.ReadEnum<DeviceModel>(ref bytes);
        }
        
        public override string ToString() => $"Name: {DisplayName}, {DeviceModel}";
    }

    /// <summary>
    /// Sent back to user after successful registration
    /// </summary>
    public class RegistrationDoneArgs : ISynchronizable
    {
        public int UserId;
        public uint AvatarNetworkId;
        /// <summary>
        /// Each entry is a User, so only the fields User.ToBytes writes reach the newcomer.
        /// </summary>
        public User[] CurrentUsers;

        public RegistrationDoneArgs()
        {
        }

        public RegistrationDoneArgs(int userId, uint avatarNetworkId, User[] currentUsers)
        {
            UserId = userId;
            AvatarNetworkId = avatarNetworkId;
            CurrentUsers = currentUsers;
        }

        /// <summary>
        /// Writes user id, network id, then the user array; FromBytes reads the same three fields
        /// in the same order.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] userIdArray = serializationProvider.ToBytes(UserId);
            byte[] appIdArray = serializationProvider.ToBytes(AvatarNetworkId);
            byte[] usersArray = serializationProvider.ToBytes(CurrentUsers);
            ByteBuffer byteBuffer = new ByteBuffer(userIdArray, appIdArray, usersArray);
            return byteBuffer.Array;
        }
        
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            UserId = serializationProvider.ReadInt(ref bytes);
            AvatarNetworkId = serializationProvider.ReadUInt(ref bytes);
            // Users read here have no service or avatar and IsAccepted is false; SpawnOtherUsers
            // rebuilds them before they enter the registry.
            CurrentUsers = serializationProvider.ReadSynchronizableArray<User>(ref bytes);
        }
    }

    /// <summary>
    /// Serializable together with SerializeField lets Unity store and show these fields in the
    /// editor.
    /// </summary>
    [Serializable]
    public class User : ISynchronizable, IEquatable<User>
    {
        /// <summary>
        /// FormerlySerializedAs lets serialized data stored under _isThisDeviceUser load into this
        /// field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_isThisDeviceUser")] 
        [SerializeField]
        private bool _isLocalUser = false;
        
        /// <summary>
        /// Same mapping for data stored under _userID.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_userID")] 
        [SerializeField]
        private int _userId;
        [SerializeField]
        private string _displayName;
        
        [SerializeField]
        private CalriNiaMultiUserAvatar _avatar;
        [SerializeField]
        private uint _avatarNetworkId;
        [SerializeField]
        private DeviceModel _deviceModel;
        /// <summary>
        /// Visibility defaults to true and is overwritten from the service configuration profile
        /// when a service is supplied.
        /// </summary>
        private bool _showAvatar = true;
        private bool _showAvatarName = true;

        /// <summary>
        /// Read by GetUserName while the user has not been accepted.
        /// </summary>
        public SessionJoinRequest JoinRequest;

        private MultiUserService _service;
        
        public int UserId => _userId;
        public bool IsLocalUser => _isLocalUser;

        /// <summary>
        /// This setter and those below write through to the avatar, so they need a non-null
        /// _avatar.
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                _avatar.SetDisplayName(value);
            }
        }

        public DeviceModel DeviceModel
        {
            get => _deviceModel;
            set
            {
                _deviceModel = value;
                _avatar.SetDeviceModel(value);
            }
        }

        public bool ShowAvatar
        {
            get => _showAvatar;
            set
            {
                _showAvatar = value;
                _avatar.ShowAvatarObject(value);
            }
        }

        public bool ShowAvatarName {
            get => _showAvatarName;
            set
            {
                _showAvatarName = value;
                _avatar.ShowAvatarName(value);
            }
        }

        public CalriNiaMultiUserAvatar Avatar => _avatar;
        public uint AvatarNetworkId => _avatarNetworkId;

        /// <summary>
        /// Only the full constructor sets this to true; users made any other way, including by
        /// deserialization, stay unaccepted.
        /// </summary>
        public bool IsAccepted { get; private set; }

        /// <summary>
        /// Leaves _service null and skips visibility setup; FromBytes fills the identity fields
        /// later.
        /// </summary>
        public User()
        {
        }

        public User(MultiUserService service)
        {
            _service = service;
            InitAvatarVisibilityState();
        }

        /// <summary>
        /// Assigns backing fields directly, so no avatar setter runs here; the code that creates
        /// the user calls avatar.Initialize afterwards.
        /// </summary>
        public User(MultiUserService service, bool isLocalUser, int userId, string displayName, uint avatarNetworkId,
            CalriNiaMultiUserAvatar avatar, DeviceModel deviceModel)
        {
            _service = service;

            _isLocalUser = isLocalUser;
            _userId = userId;
            _displayName = displayName;
            _avatarNetworkId = avatarNetworkId;
            _avatar = avatar;
            _deviceModel = deviceModel;
            
            IsAccepted = true;
            
            InitAvatarVisibilityState();
        }

        /// <summary>
        /// Writes only id, name, network id and device model. The avatar, local flag, visibility
        /// and join request are not written, so the receiving side sets them.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var userIdArray = serializationProvider.ToBytes(_userId);
            var displayNameArray = serializationProvider.ToBytes(_displayName);
            var avatarNetworkIdArray = serializationProvider.ToBytes(_avatarNetworkId);
            var deviceModelArray = serializationProvider.ToBytes(_deviceModel);
            var byteBuffer = new ByteBuffer(userIdArray, displayNameArray, avatarNetworkIdArray, deviceModelArray);
            return byteBuffer.Array;
        }
        
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            _userId = serializationProvider.ReadInt(ref bytes);
            _displayName = serializationProvider.ReadString(ref bytes);
            _avatarNetworkId = serializationProvider.ReadUInt(ref bytes);
            _deviceModel = serializationProvider.ReadEnum<DeviceModel>(ref bytes);
        }
        
        /// <summary>
        /// With no service, it logs a warning and keeps the true defaults.
        /// </summary>
        private void InitAvatarVisibilityState()
        {
            if (_service == null)
            {
                Debug.LogWarning("Could not get multiuser service");
                return;
            }

            _showAvatar = _service.ServiceConfigurationProfile.ShowAvatar;
            _showAvatarName = _service.ServiceConfigurationProfile.ShowAvatarName;
        }

        /// <summary>
        /// Accepted users report their display name. Others use the join request's requester name,
        /// so JoinRequest must be set for an unaccepted user.
        /// </summary>
        public string GetUserName()
        {
            return IsAccepted ? DisplayName : JoinRequest.RequesterDisplayName;
        }
        
        /// <summary>
        /// Hashes only _userId to agree with Equals, so users with the same id land in the same
        /// hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return _userId.GetHashCode();
        }

        /// <summary>
        /// Equality by id: two User objects with the same id are equal whatever their names or
        /// avatars. The == check compares references, since User does not overload ==.
        /// </summary>
        public bool Equals(User other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            return other._userId == _userId;
        }
        
        public override string ToString() => $"Id: {_userId}, Name:{_displayName}, NetId:{_avatarNetworkId}, Dev:{_deviceModel}";
    }

    /// <summary>
    /// Broadcast by the host so existing users can spawn the newcomer's avatar.
    /// </summary>
    public class UserAddedArgs : ISynchronizable
    {
        public int UserID;
        public uint AvatarNetworkID;
        public string DisplayName;
        public DeviceModel DeviceModel;

        public UserAddedArgs()
        {
        }

        public UserAddedArgs(int userId, uint avatarNetworkId, string displayName, DeviceModel deviceModel)
        {
            UserID = userId;
            AvatarNetworkID = avatarNetworkId;
            DisplayName = displayName;
            DeviceModel = deviceModel;
        }

        /// <summary>
        /// The order here is id, network id, name, device model, unlike User, which writes the name
        /// second; FromBytes must follow this class's own order.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] userIdArray = serializationProvider.ToBytes(UserID);
            byte[] avatarIdArray = serializationProvider.ToBytes(AvatarNetworkID);
            byte[] nameArray = serializationProvider.ToBytes(DisplayName);
            byte[] deviceModelArray = serializationProvider.ToBytes(DeviceModel);
            ByteBuffer byteBuffer = new ByteBuffer(userIdArray, avatarIdArray, nameArray, deviceModelArray);
            return byteBuffer.Array;
        }
        
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            UserID = serializationProvider.ReadInt(ref bytes);
            AvatarNetworkID = serializationProvider.ReadUInt(ref bytes);
            DisplayName = serializationProvider.ReadString(ref bytes);
            DeviceModel = serializationProvider.ReadEnum<DeviceModel>(ref bytes);
        }
    }
}
