/*
 * Owns the sub-services of one multi-user mode and starts and stops them in a fixed sequence.
 * Initialize must run first: the subclass creates its mode-specific services, then those and the
 * shared ones from the registry are added to the manager. Start launches every active service
 * except the session handler and tracks which ones are still pending. When the last one reports
 * Started, it starts the session handler, whose Started event raises this object's Started. Stop
 * reverses the sequence: it stops the other started services, then the session handler, then
 * resets the networking resources before raising Stopped. Update forwards per-frame work.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.SubServices;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;

namespace CalriNia.Services.MultiUser
{
    public class ModeBasedSubServices
    {
        /// <summary>
        /// Initialized with empty handlers so the events are never null.
        /// </summary>
        public event Action<ModeBasedSubServices> Started = (a) => { };
        public event Action<ModeBasedSubServices> Stopped = (a) => { };

        /// <summary>
        /// Services that have been started but have not yet reported Started; when the set empties,
        /// the session handler is started.
        /// </summary>
        private readonly HashSet<BaseSubService> _pendingServicesToStart = new HashSet<BaseSubService>();
        private readonly HashSet<BaseSubService> _pendingServicesToStop = new HashSet<BaseSubService>();
        private readonly SubServiceManager _subServiceManager = new SubServiceManager();

        /// <summary>
        /// Resolved through the registry on every access.
        /// </summary>
        protected MultiUserService Service => _subServices.Service;

        private ManagedNetworkingResources _networkingResources => Service.ManagedNetworkingResources;
        private TransformSyncSubService _transformSync => _subServices.TransformSync;
        private RemoteFunctionSubService _remoteFunctions => _subServices.RemoteFunctions;
        private HierarchySyncSubService _hierarchySync => _subServices.HierarchySync;
        private ControllerSharingSubService _controllerSharing => _subServices.ControllerSharing;

        public readonly MultiUserMode MultiUserMode;

        private readonly SubServiceRegistry _subServices;
        private List<BaseSubService> _activeSubServices => _subServiceManager.ActiveSubServices;

        /// <summary>
        /// These four fields stay null in this base class unless CreateModeDependentSubServices
        /// assigns them.
        /// </summary>
        public BaseSessionHandler SessionHandler;
        public LocalUserSyncSubService UserSync;
        public BaseFileSharingSubService FileSharing;
        public LocalReferenceRegistrySyncSubService ReferenceRegistrySync;
        /// <summary>
        /// Becomes true only after the session handler reports Started; cleared by Start and
        /// OnStopped.
        /// </summary>
        public bool IsStarted;

        public virtual string Name { get; } = "Sub-Service Registry";

        protected ModeBasedSubServices(SubServiceRegistry subServices, MultiUserMode multiUserMode)
        {
            _subServices = subServices;
            MultiUserMode = multiUserMode;
        }

        public void Initialize()
        {
            CreateModeDependentSubServices();
            AddSubServices();
        }

        protected virtual void CreateModeDependentSubServices() { }

        private void AddSubServices()
        {
            // The session handler is added like any other service, but Start and StopSubServices
            // skip it and handle it last.
            _subServiceManager.AddSubService(SessionHandler);
            _subServiceManager.AddSubService(_transformSync);
            _subServiceManager.AddSubService(UserSync);
            _subServiceManager.AddSubService(FileSharing);
            _subServiceManager.AddSubService(_remoteFunctions);
            _subServiceManager.AddSubService(ReferenceRegistrySync);
            _subServiceManager.AddSubService(_hierarchySync);
            _subServiceManager.AddSubService(_controllerSharing);
        }

        /// <summary>
        /// Subscribes to start events of all sub-services and starts them.
        /// Session services handler will be started last, after all sub-services are ready.
        /// </summary>
        public void Start()
        {
            CalnoDex.DebugLog($"Starting {MultiUserMode} Sub-Services.", this);
            IsStarted = false;
            // Clears any leftovers from an earlier start or stop that never completed.
            _pendingServicesToStart.Clear();
            _pendingServicesToStop.Clear();

            var subServices = new List<BaseSubService>(_activeSubServices.Count);

            // If the session handler is the only active service, the pending set stays empty, so
            // nothing ever starts the handler and Started is never raised.
            _activeSubServices.ForEach((subService) =>
            {
                if (subService == SessionHandler)
                {
                    return;
                }

                subServices.Add(subService);
                RegisterStartedServices(subService);
            });

            // Starting happens in a second loop, after every service is in the pending set.
            // Otherwise a service that reported Started synchronously could empty the set early
            // and trigger the session handler before the others had started.
            foreach (var subService in subServices)
            {
                subService.StartSubService();
            }
        }

        /// <summary>
        /// For debugging purposes only! Please don't use this for the mode switching in multi-user.
        /// Subscribes to stop handler events of all sub-services and ends them.
        /// Subscribes to stop event of the session handler and ends it last, after all sub-services are stopped.
        /// Subscribes to networking resources handler to stop and reset the shared application context last.
        /// If you use this as a debugging tool, some components that were registered on application context are not passed as arguments
        /// and will register again on the services. The service will still pass ApplicationContext to those the next time is started.
        /// </summary>
        public void Stop()
        {
            // When not started, Stopped is raised at once and no service is touched.
            if (!IsStarted)
            {
                OnStopped();
                return;
            }

            StopSubServices();
        }

        private void StopSubServices()
        {
            _pendingServicesToStop.Clear();
            var subServicesToStop = new List<BaseSubService>(_activeSubServices.Count);

            // Same two-pass pattern as Start. If no non-session service is running, the pending
            // set stays empty and the session handler is never stopped.
            _activeSubServices.ForEach((subService) =>
            {
                if (!subService.IsStarted)
                {
                    return;
                }

                if (subService == SessionHandler)
                {
                    return;
                }

                subService.Stopped += SubService_Stopped;
                _pendingServicesToStop.Add(subService);
                subServicesToStop.Add(subService);
            });

            subServicesToStop.ForEach((subService) =>
            {
                subService.StopSubService();
            });
        }

        public bool TryGetSubService(int index, out BaseSubService multiUserSubService)
        {
            return _subServiceManager.TryGetSubService(index, out multiUserSubService);
        }

        private void RegisterStartedServices(BaseSubService subService)
        {
            subService.Started += SubService_Started;
            _pendingServicesToStart.Add(subService);
        }

        //----Services initialization and shutdown----
        private void SubService_Started(BaseSubService startedService)
        {
            // Unsubscribing keeps a later restart from counting this service twice.
            startedService.Started -= SubService_Started;
            UpdateSubServiceStartList(startedService);
        }

        private void UpdateSubServiceStartList(BaseSubService startedService)
        {
            // Ignores reports from services this start sequence is not waiting for.
            if (!_pendingServicesToStart.Contains(startedService))
            {
                return;
            }

            _pendingServicesToStart.Remove(startedService);

            if (_pendingServicesToStart.Count == 0)
            {
                SessionHandler.Started += SessionHandler_Started;
                SessionHandler.StartSubService();
            }
        }

        private void SessionHandler_Started(BaseSubService sessionHandler)
        {
            SessionHandler.Started -= SessionHandler_Started;
            CalnoDex.DebugLog($"{MultiUserMode} Multi-User: All services ready !", this);

            OnStarted();
        }

        private void OnStarted()
        {
            // Keeps Started from being raised twice for one start.
            if (IsStarted)
            {
                return;
            }

            IsStarted = true;
            Started?.Invoke(this);
        }

        private void SubService_Stopped(BaseSubService stoppedService)
        {
            stoppedService.Stopped -= SubService_Stopped;
            UpdateSubServiceStoppedList(stoppedService);
        }

        private void UpdateSubServiceStoppedList(BaseSubService stoppedService)
        {
            if (!_pendingServicesToStop.Contains(stoppedService))
            {
                return;
            }

            _pendingServicesToStop.Remove(stoppedService);


            if (_pendingServicesToStop.Count == 0)
            {
                SessionHandler.Stopped += SessionHandler_Stopped;
                SessionHandler.StopSubService();
            }
        }

        private void SessionHandler_Stopped(BaseSubService stoppedService)
        {
            SessionHandler.Stopped -= SessionHandler_Stopped;
            // Subscribes before Reset so that a Stopped raised synchronously during Reset is not
            // missed.
            _networkingResources.Stopped += NetworkingResources_Stopped;
            _networkingResources.Reset();
        }

        private void NetworkingResources_Stopped()
        {
            _networkingResources.Stopped -= NetworkingResources_Stopped;
            CalnoDex.DebugLog($"Successfully stopped mode: {MultiUserMode}.", this);
            OnStopped();
        }

        private void OnStopped()
        {
            IsStarted = false;
            Stopped?.Invoke(this);
        }

        /// <summary>
        /// Only in Local mode does this tick the session handler; transform updates and controller
        /// sending run in every mode.
        /// </summary>
        public void Update()
        {
            if (MultiUserMode == MultiUserMode.Local)
            {
                SessionHandler.UpdateSessions();
            }

            _transformSync.ProcessTransformUpdates();
            _controllerSharing.SendControllerUpdate();
        }

        /// <summary>
        /// async void: the caller returns at the first await and cannot observe exceptions from
        /// UpdateUserLeftSession.
        /// </summary>
        public async void UpdateClientDisconnectedFromHost(int connectionId)
        {
            await UserSync.UpdateUserLeftSession(connectionId);
        }

        /// <summary>
        /// Client start sequence: request transform state, register the user as a client, then ask
        /// the host for shared content.
        /// </summary>
        public void StartAsClient()
        {
            CalnoDex.DebugLog("Starting as client.", this);

            _transformSync.SendStateRequestToClients();

            UserSync.RegisterAsClient();

            FileSharing.RequestSharedContentFromHost();
        }

        public void StartAsHost()
        {
            UserSync.RegisterAsHost();
        }
    }
}
