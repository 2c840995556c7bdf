/*
 * Shares each user's controller state over the unreliable channel. Once user registration is done,
 * CreateOwnSharedController spawns the local ControllerSync and sets the ready flag. From then on,
 * SendControllerUpdate serializes every controller container at most once per send interval and
 * sends one command per container to all other users. Received updates are decoded, then applied
 * on the main thread to one remote ControllerSync per sender connection, created on that sender's
 * first update; a host relays each update to all users but the sender. Initialize must run before
 * controllers are created, because CreateSharedController reads the configuration it stores.
 */
namespace CalriNia.Services.MultiUser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Cysharp.Threading.Tasks;
    using CalriNia.VeldeLin.Definitions.PlatformProvider;
    using CalriNia.VeldeLin.Definitions.Serialization;
    using CalriNia.VeldeLin.Utilities.EnumUtils;
    using CalriNia.Services.MultiUser.SubServices;
    using UnityEngine;

    public class ControllerSharingSubService:BaseSubService
    {
        /// <summary>
        /// Guards _currentControllerInstances; Monitor locks are re-entrant, so
        /// DestroyAllSharedControllers can call DestroySharedController while holding it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Remote controllers keyed by the sending user's connection id; the local controller lives
        /// only in _localControllerSyncInstance.
        /// </summary>
        private readonly Dictionary<int, ControllerSync> _currentControllerInstances
            = new Dictionary<int, ControllerSync>();

        /// <summary> Event raised when local controller has been spawned </summary>
        public event EventHandler CreatedLocalController;

        private ControllerSharingDeviceConfiguration _deviceConfigurations;
        private DeviceModel _ownDeviceModel;

        private ControllerSync _localControllerSyncInstance;
        /// <summary>
        /// False until the local controller exists and again after Stop; while false, nothing is
        /// sent and received updates are dropped.
        /// </summary>
        private bool _isControllerReady = false;
        private float _lastSendTime = 0f;
        /// <summary>
        /// Default interval in seconds, replaced by Initialize.
        /// </summary>
        private float _sendRate = 0.2f; 
        private int _ownConnectionId => base.Service.LocalConnectionId;
        private UserRegistry _userRegistry => base.Service.UserRegistry;

        private BinarySerializationProvider _serializationProvider => base.Service.GetSerializationProvider();
        /// <summary>
        /// Game-time check: with the last send at 10.0 and a rate of 0.2, this turns true from 10.2
        /// on.
        /// </summary>
        private bool _isSendTimeElapsed => Time.time - _lastSendTime >= _sendRate;

        public override bool UsesUnreliableChannel => true;

        public ControllerSharingSubService(MultiUserService service) : base(service)
        {
        }

        /// <summary>
        /// A null argument is ignored, leaving the earlier values in place.
        /// </summary>
        public void Initialize(ControllerSharingArgs args)
        {
            if (args == null)
            {
                return;
            }

            _deviceConfigurations = args.DeviceConfiguration;
            _ownDeviceModel = args.DeviceModel;
            _sendRate = args.SendRate;
        }

        /// <summary>
        /// Destroying scene objects has to happen on Unity's main thread, hence the switch. The
        /// local controller goes first, then all remote ones, and OnStopped reports completion
        /// afterwards.
        /// </summary>
        protected override async void Stop()
        {
            await UniTask.SwitchToMainThread();
            DestroyOwnSharedController();
            DestroyAllSharedControllers();
            OnStopped();
        }

        /// <summary>
        /// Sends nothing outside a session, before the local controller is ready, or before the
        /// send interval has elapsed.
        /// </summary>
        public void SendControllerUpdate()
        {
            if(Service.Role == MultiUserRole.NotInSession)
            {
                return;
            }

            if (_isControllerReady && _isSendTimeElapsed)
            {
                var allOtherUserIds = Service.GetAllOtherUserIds();

                // One command per container key, which is the controller id; all containers share
                // one send time, updated after the loop.
                foreach (var kvp in _localControllerSyncInstance.ControllerSynchronizationContainers)
                {
                    int controllerHandedness = kvp.Key;

                    // Returning here also skips the _lastSendTime update, so the next call tries
                    // again straight away.
                    if (_serializationProvider == null)
                    {
                        return;
                    }
                    var controllerSyncBytes = _localControllerSyncInstance.ToBytes(_serializationProvider, controllerHandedness);
                    var syncControllerUpdate = new SynchronizableControllerUpdate(_ownConnectionId, _ownDeviceModel,
                        controllerHandedness, controllerSyncBytes);

                    var command = ControllerSharingCommands.ControllerUpdateReceived;
                    // The key adds the own connection id and the controller id, e.g. connection 2
                    // and controller 4 give 6.
                    var outCommand = new BaseOutCommand(this)
                    {
                        CommandIndex = Convert.ToInt32(command),
                        CommandArgs = syncControllerUpdate,
                        ReceiverIds = allOtherUserIds,
                        EqualityKey = _ownConnectionId + controllerHandedness 
                    };
                    outCommand.Send();
                }

                _lastSendTime = Time.time;
            }
        }

        /// <summary>
        /// DoOnMainThread is needed because creation reads Camera.main and instantiates a prefab.
        /// </summary>
        public void UpdateUserRegistrationDone()
        {
            DoOnMainThread(CreateOwnSharedController);
        }

        /// <summary>
        /// Hops to the main thread before terminating that user's remote controller.
        /// </summary>
        public async void UpdateUserLeftSession(int userId)
        {
            await UniTask.SwitchToMainThread();
            DestroySharedController(userId);
        }

        /// <summary>
        /// Registers the single inbound handler. The byte value of ControllerUpdateReceived here
        /// matches the integer index used by outgoing commands, so both ends resolve the same
        /// command.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            var controllerUpdateCommand =
                new BaseInCommand(Service)
                {
                    CommandValue = Convert.ToByte(ControllerSharingCommands.ControllerUpdateReceived),
                    CommandAction = MultiUser_ReceivedControllerUpdate
                };
            AddCommand(controllerUpdateCommand);
        }

        /// <summary>
        /// Decoding runs on the calling thread and only UpdateController moves to the main thread,
        /// so the ready check happens before the hop.
        /// </summary>
        private void MultiUser_ReceivedControllerUpdate(BinarySerializationProvider serializationProvider,
                                                        BaseInCommand updateInCommand)
        {
            if (!_isControllerReady)
            {
                return;
            }
            var syncControllerUpdate =
                serializationProvider.ReadSynchronizable<SynchronizableControllerUpdate>(ref updateInCommand.Bytes);
            UpdateController(serializationProvider, syncControllerUpdate, updateInCommand);
        }

        private async void UpdateController(BinarySerializationProvider serializationProvider,
                                            SynchronizableControllerUpdate syncControllerUpdate,
                                            BaseInCommand updateInCommand)
        {
            await UniTask.SwitchToMainThread();

            lock (_lock)
            {
                var userConnectionID = syncControllerUpdate.UserConnectionID;
                var controllerDeviceModel = syncControllerUpdate.ControllerDeviceModel;
                var controllerHandedness = syncControllerUpdate.ControllerID;
                var syncedData = syncControllerUpdate.SynchronizedData;
                // Wrapped so FromBytes can advance through the payload by reference.
                var syncedDataSegment = new ArraySegment<byte>(syncedData);
                
                if (_currentControllerInstances.TryGetValue(userConnectionID, out var currentController))
                {
                    currentController.FromBytes(serializationProvider, controllerHandedness, ref syncedDataSegment);
                }
                else
                {
                    // First update from this connection. When the registered user has an avatar,
                    // the controller is parented to its ControllerAnchor and the user's registered
                    // device model replaces the one in the message; otherwise it sits at the scene
                    // root with the message's model.
                    Transform parentTransform = null;
                    if (_userRegistry.TryGetUser(userConnectionID, out User user))
                    {
                        if (user.Avatar)
                        {
                            parentTransform = user.Avatar.ControllerAnchor;
                            controllerDeviceModel = user.DeviceModel;
                        }
                    }

                    if (!_currentControllerInstances.TryGetValue(userConnectionID, out var newController))
                    {
                        // Remote instances are created with isLocal false, stored, and fed the
                        // first payload at once so that update is not lost.
                        var controller = CreateSharedController(controllerDeviceModel, isLocal: false, parentTransform);
                        _currentControllerInstances[userConnectionID] = controller;
                        controller.FromBytes(serializationProvider, controllerHandedness, ref syncedDataSegment);
                    }
                }

                // Only a host forwards the update on to the other users.
                if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
                {
                    SendControllerUpdateToClients(syncControllerUpdate, updateInCommand);
                }
            }
        }

        private void SendControllerUpdateToClients(SynchronizableControllerUpdate syncControllerUpdate,
                                                   BaseInCommand updateInCommand)
        {
            // Excludes the original sender so it does not receive its own update back.
            var allOtherClientsExceptSenderIds = Service.GetAllOtherUserIds()
                .Where((int id) => id != updateInCommand.SenderId)
                .ToArray();
            var command = ControllerSharingCommands.ControllerUpdateReceived;
            // This key hashes the original sender's connection id together with the controller id,
            // rather than using the host's own id.
            var outCommand = new BaseOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(command),
                CommandArgs = syncControllerUpdate,
                ReceiverIds = allOtherClientsExceptSenderIds,
                EqualityKey = (syncControllerUpdate.UserConnectionID, syncControllerUpdate.ControllerID).GetHashCode()
            };
            outCommand.Send();
        }

        /// <summary>
        /// Raises CreatedLocalController before spawning. Without a registry entry it falls back to
        /// HoloLens_2 under the main camera; a registered user supplies the device model, and an
        /// avatar also replaces the parent with its ControllerAnchor.
        /// </summary>
        private void CreateOwnSharedController()
        {
            CreatedLocalController?.Invoke(this, EventArgs.Empty);
            Transform parentTransform = Camera.main.transform;
            DeviceModel deviceModel = DeviceModel.HoloLens_2;
            if (_userRegistry.TryGetUser(_ownConnectionId, out User user))
            {
                deviceModel = user.DeviceModel;
                if (user.Avatar)
                {
                    parentTransform = user.Avatar.ControllerAnchor;
                }
            }
            _localControllerSyncInstance
                = CreateSharedController(deviceModel, isLocal: true, parentTransform);
            // Starting the clock now delays the first send by one full interval; the ready flag is
            // set last, once the instance exists.
            _lastSendTime = Time.time;
            _isControllerReady = true;
        }

        private ControllerSync CreateSharedController(DeviceModel deviceModel,
                                                      bool isLocal,
                                                      Transform target)
        {
            // IsFlagSet treats DeviceModel as flags, so one entry can serve several models; the
            // first match in list order wins.
            var deviceConfiguration = _deviceConfigurations.ControllerSetup.FirstOrDefault((ControllerSharingDeviceInformation c)
                => c.DeviceModel.IsFlagSet(deviceModel));
            
            if (deviceConfiguration == null)
            {
                deviceConfiguration = _deviceConfigurations.DefaultControllerSetup;
            }

            // Instantiates a copy of the configured prefab component as a child of target, or at
            // the scene root when target is null.
            var controller = UnityEngine.Object.Instantiate(deviceConfiguration.ControllerSync, target);
            controller.Initialize(_serializationProvider,
                                  _sendRate,
                                  isLocal);

            return controller;
        }

        private void DestroyOwnSharedController()
        {
            // Cleared first so no later send or received update uses the local controller.
            _isControllerReady = false;
            if (_localControllerSyncInstance)
            {
                _localControllerSyncInstance.Terminate();
            }
        }

        private void DestroySharedController(int connectionId)
        {
            lock (_lock)
            {
                if (!_currentControllerInstances.ContainsKey(connectionId))
                {
                    // Reached for an unknown id, e.g. a user who left before sending any update.
                    Service.DebugLogWarning("Shared Controller already destroyed");
                    return;
                }
                var controllerSync = _currentControllerInstances[connectionId];
                // Unity's bool conversion is false for destroyed objects, so an already destroyed
                // instance is only removed from the map.
                if (controllerSync)
                {
                    controllerSync.Terminate();
                }

                _currentControllerInstances.Remove(connectionId);
            }
        }

        private void DestroyAllSharedControllers()
        {
            lock (_lock)
            {
                // Keys are copied because DestroySharedController removes entries, which would
                // break enumeration of the live collection.
                var connectionIds = _currentControllerInstances.Keys.ToArray();
                foreach (var connectionId in connectionIds)
                {
                    DestroySharedController(connectionId);
                }
            }
        }
    }
}
