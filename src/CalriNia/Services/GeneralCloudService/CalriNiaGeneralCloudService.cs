using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Utilities.InterfaceUtils;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.Services.GeneralCloudService
{
    public class CalriNiaGeneralCloudService : BaseVeldeLinService, ICalriNiaGeneralCloudService
    {
        /// <summary>
        /// Dictionary holding all registered sub services.
        /// </summary>
        private readonly Dictionary<Type, ICalriNiaCustomCloudService> _customServices = new Dictionary<Type, ICalriNiaCustomCloudService>();
        /// <summary>
        /// List containing all pending service instances.
        /// </summary>
        private readonly HashSet<ICalriNiaCustomCloudService> _servicesToInitialize = new HashSet<ICalriNiaCustomCloudService>();
        /// <summary>
        /// Exceptions get queued and later thrown in LateUpdate, due to unknown Unity Thread constraints.
        /// </summary>
        private readonly ConcurrentQueue<Exception> _exceptionStack = new ConcurrentQueue<Exception>();

        private BaseCalriNiaGeneralCloudServiceConfiguration _configuration;
        /// <summary>
        /// Copy of the registered services taken by PrefilterCustomServices. It is not
        /// refreshed by later registrations, and it stays null until that method runs with a
        /// non-empty dictionary.
        /// </summary>
        private List<ICalriNiaCustomCloudService> _prefilteredServices;
        /// <summary>
        /// Snapshot of the registered interface types, rebuilt only at the end of
        /// RegisterCustomSubServices. All lifecycle calls iterate this set, so a service added
        /// later through RegisterService gets no lifecycle calls.
        /// </summary>
        private HashSet<Type> _customServiceTypes = new HashSet<Type>();

        #region Events
        /// <summary>
        /// Shown when the file cloud provider was not found, e.g. when file.cloudservice-provider is AWS, but AWS is not activated.
        /// </summary>
        public event EventHandler<ICalriNiaCloudFile> OnCloudServiceNotFoundForFile;
        /// <summary>
        /// Shown when the directory cloud provider was not found, e.g. when directory.cloudservice-provider is AWS, but AWS is not activated.
        /// </summary>
        public event EventHandler<ICalriNiaCloudDirectory> OnCloudServiceNotFoundForDirectory;
        /// <summary>
        /// Shown when the cloud provider was not found, e.g. when directory.cloudservice-provider is AWS, but AWS is not activated.
        /// </summary>
        public event EventHandler OnCloudServiceNotFoundForIdentifier;
        #endregion

        #region UploadEvents   
        public event EventHandler<UploadStartedEventArgs> UploadStartedEvent;
        public event EventHandler<UploadFinishedEventArgs> UploadFinishedEvent;
        public event EventHandler<UploadProgressEventArgs> UploadProgressUpdateEvent;
        public event EventHandler<UploadFailedEventArgs> UploadFailedEvent;
        public event EventHandler<UploadAbortedEventArgs> UploadAbortedEvent;
        #endregion

        #region DownloadEvents
        public event EventHandler<DownloadStartedEventArgs> DownloadStartedEvent;
        public event EventHandler<DownloadFinishedEventArgs> DownloadFinishedEvent;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgressUpdateEvent;
        public event EventHandler<DownloadFailedEventArgs> DownloadFailedEvent;
        public event EventHandler<DownloadAbortedEventArgs> DownloadAbortedEvent;
        #endregion

        #region Functions
        public CalriNiaGeneralCloudService() { }

        /// <summary>
        /// The profile must be a BaseCalriNiaGeneralCloudServiceConfiguration. Otherwise the as-cast
        /// yields null and RegisterCustomSubServices dereferences it.
        /// </summary>
        public CalriNiaGeneralCloudService(BaseCalnoDexServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            _configuration = configurationProfile as BaseCalriNiaGeneralCloudServiceConfiguration;

            RegisterCustomSubServices();
        }

        public void Initialize(BaseCalriNiaGeneralCloudServiceConfiguration cloudServiceConfig, Type cloudServiceInterface)
        {
            InitializeProfile(cloudServiceConfig, cloudServiceInterface);
            // Assigned after InitializeProfile and before registration, because
            // RegisterCustomSubServices reads the configuration's service list.
            _configuration = cloudServiceConfig;

            RegisterCustomSubServices();
        }

        /// <summary>
        /// We override the Initialize function and wait until all sub cloud services are initialized.
        /// </summary>
        protected override void Initialize()
        {
            // Nothing is awaited here. Each sub service reports back through
            // SelfInitializationResultEvent, handled in OnSubServiceInitialized. There is no
            // try/catch, so an exception from one InitializeSelf stops the loop for the rest and
            // propagates.
            foreach (var serviceType in _customServiceTypes)
            {
                if (_customServices.TryGetValue(serviceType, out ICalriNiaCustomCloudService service))
                {
                    service.InitializeSelf();
                }
            }
        }

        #region LifeTime

        public override void Reset()
        {
            // Each service is guarded on its own, so one failure does not skip the rest.
            // Exceptions are queued and logged in the next LateUpdate.
            foreach (var serviceType in _customServiceTypes)
            {
                try
                {
                    if (_customServices.TryGetValue(serviceType, out ICalriNiaCustomCloudService service))
                    {
                        service.Reset();
                    }
                }
                catch (Exception e)
                {
                    _exceptionStack.Enqueue(e);
                }
            }
        }

        public override void LateUpdate()
        {
            foreach (var serviceType in _customServiceTypes)
            {
                try
                {
                    if (_customServices.TryGetValue(serviceType, out ICalriNiaCustomCloudService service))
                    {
                        service.LateUpdate();
                    }
                }
                catch (Exception e)
                {
                    _exceptionStack.Enqueue(e);
                }
            }

            // Drained after the sub service LateUpdates, so exceptions queued this frame, here or
            // by Update, Reset, Disable or Destroy, are logged on Unity's main loop. They are
            // logged, not rethrown.
            while (_exceptionStack.Count > 0)
            {
                if (_exceptionStack.TryDequeue(out Exception result))
                {
                    Debug.LogException(result);
                }
            }
        }

        public override void Destroy()
        {
            foreach (var serviceType in _customServiceTypes)
            {
                try
                {
                    if (_customServices.TryGetValue(serviceType, out ICalriNiaCustomCloudService service))
                    {
                        service.Destroy();
                    }
                }
                catch (Exception e)
                {
                    _exceptionStack.Enqueue(e);
                }
            }
        }

        public override void Disable()
        {
            foreach (var serviceType in _customServiceTypes)
            {
                try
                {
                    if (_customServices.TryGetValue(serviceType, out ICalriNiaCustomCloudService service))
                    {
                        service.Disable();
                    }
                }
                catch (Exception e)
                {
                    _exceptionStack.Enqueue(e);
                }
            }
        }

        public override void Update()
        {
            foreach (var serviceType in _customServiceTypes)
            {
                try
                {
                    if (_customServices.TryGetValue(serviceType, out ICalriNiaCustomCloudService service))
                    {
                        service.Update();
                    }
                }
                catch (Exception e)
                {
                    _exceptionStack.Enqueue(e);
                }
            }
        }

        /// <summary>
        /// Function to check if the specified cloud provider is ready to use.
        /// If a user did not enter credentials, this function will return false.
        /// </summary>
        /// <param name="remoteCloudBackend"></param>
        /// <returns></returns>
        public bool IsReadyToUse(PreferredCloudBackend remoteCloudBackend)
        {
            // Also false when no provider matches the backend or the provider list has not been
            // built yet.
            if (!GetBestServiceByIdentifier(remoteCloudBackend, out ICalriNiaCustomCloudService cloudService))
            {
                return false;
            }

            return cloudService.IsReadyToUse;
        }
        #endregion

        #region SubService Registration

        /// <summary>
        /// Tries to get a custom sub cloud service.
        /// </summary>
        /// <param name="subService"></param>
        /// <typeparam name="T">The type of service you want to get.</typeparam>
        /// <returns>True if the service is found. Otherwise false.</returns>
        public bool TryGetSubService<T>(out T subService) where T : ICalriNiaCustomCloudService
        {
            // A lookup by concrete type returns false. The cast cannot fail, because every value
            // is stored under an interface its instance implements.
            subService = default;

            if (_customServices.TryGetValue(typeof(T), out ICalriNiaCustomCloudService service))
            {
                subService = (T)service;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used to register a custom implementation of a sub service.
        /// </summary>
        /// <param name="concreteType">The implementation type of <see cref="ICalriNiaCustomCloudService"/>.</param>
        /// <param name="args">Additional arguments that need to be passed to constructor.</param>
        /// <returns>True if the service was registered. Otherwise false.</returns>
        public bool RegisterService(Type concreteType, params object[] args)
        {
            if (concreteType == null)
            {
                Debug.LogError($"Unable to register a service with a null concrete type.");
                return false;
            }
            if (!typeof(ICalriNiaCustomCloudService).IsAssignableFrom(concreteType))
            {
                Debug.LogError($"Unable to register the {concreteType.Name} service. It does not implement {typeof(ICalriNiaCustomCloudService)}.");
                return false;
            }

            ICalriNiaCustomCloudService serviceInstance;
            try
            {
                // Throws, and is reported as a failed registration, when no public constructor
                // accepts args.
                serviceInstance = (ICalriNiaCustomCloudService)Activator.CreateInstance(concreteType, args);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to register the {concreteType.Name} service: {e.GetType()} - {e.Message}");
                return false;
            }

            //Examine the generic sub-services.
            var implementedInterfaces = concreteType.GetImplementedInterfaces<ICalriNiaCustomCloudService>(false, false);

            // Ensure both the Concrete type and Input Interface exist.
            if (implementedInterfaces.Length == 0)
            {
                return false;
            }

            // Only the first interface returned becomes the dictionary key. TryGetSubService must
            // therefore be called with that interface, not with the concrete type.
            if (!RegisterServiceInternal(implementedInterfaces[0], serviceInstance))
            {
                return false;
            }

            _servicesToInitialize.Add(serviceInstance);
            return true;
        }

        /// <summary>
        /// Holds all custom services in a prefiltered List
        /// to save time that is needed in the main thread.
        /// </summary>
        public void PrefilterCustomServices()
        {
            // With no registered services the list stays as it was, null on first use, so all
            // routing keeps failing.
            if (_customServices.Count == 0)
            {
                return;
            }

            var tempList = new List<ICalriNiaCustomCloudService>();
            // Copies the dictionary values so routing never enumerates the dictionary itself.
            foreach (ICalriNiaCustomCloudService customService in _customServices.Values)
            {
                tempList.Add(customService);
            }

            _prefilteredServices = tempList;
        }

        #endregion

        #region Manipulation

        /// <summary>
        /// Every routed call follows the same shape: pick the best provider for the item's backend,
        /// or raise the matching not-found event and return a neutral value.
        /// </summary>
        public async Task<byte[]> TryLoadFileFromLocalDownloadFolderAsync(ICalriNiaCloudFile cloudFile)
        {
            if (!GetBestServiceByCloudIdentifier(cloudFile, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForFile?.Invoke(this, cloudFile);
                return null;
            }

            return await service.TryLoadFileFromLocalDownloadFolderAsync(cloudFile);
        }

        public async Task<byte[]> DownloadFile(ICalriNiaCloudFile cloudFile)
        {
            if (!GetBestServiceByCloudIdentifier(cloudFile, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForFile?.Invoke(this, cloudFile);
                return null;
            }

            return await service.DownloadFile(cloudFile);
        }

        public async Task<ICalriNiaDirectoryContent> GetDirectoryContentAsync(ICalriNiaCloudDirectory directory)
        {
            if (!GetBestServiceByCloudIdentifier(directory, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForDirectory?.Invoke(this, directory);
                return null;
            }

            return await service.GetDirectoryContent(directory);
        }

        public string CreateDownloadURL(ICalriNiaCloudFile cloudFile, double validTime)
        {
            if (!GetBestServiceByCloudIdentifier(cloudFile, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForFile?.Invoke(this, cloudFile);
                // On a missing provider the literal "ERROR" is returned instead of a URL, so
                // callers must check for it explicitly.
                return "ERROR";
            }

            return service.CreateDownloadURL(cloudFile, validTime);
        }

        public string CreateDownloadURL(ICalriNiaCloudDirectory cloudDirectory, double validTime)
        {
            if (!GetBestServiceByCloudIdentifier(cloudDirectory, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForDirectory?.Invoke(this, cloudDirectory);
                // Same "ERROR" sentinel as the file overload.
                return "ERROR";
            }

            return service.CreateDownloadURL(cloudDirectory, validTime);
        }

        public async Task<bool> DeleteFileLocalAsync(ICalriNiaCloudFile cloudFile)
        {
            if (!GetBestServiceByCloudIdentifier(cloudFile, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForFile?.Invoke(this, cloudFile);
                return false;
            }

            return await service.DeleteLocalFileAsync(cloudFile);
        }

        /// <summary>
        /// Asynchronously checks if the specified ICalriNiaCloudFile exists in the remote storage.
        /// </summary>
        /// <param name="cloudFile">The ICalriNiaCloudFile representing the file to be checked for existence in the remote storage.</param>
        /// <remarks>
        /// This function obtains the best cloud service based on the provided cloudFile, and then queries the service
        /// to determine if the file exists in the remote storage. If the cloud service identifier is not found, the
        /// OnCloudServiceNotFoundForFile event is triggered with the provided cloudFile. The function returns the result
        /// of the existence check asynchronously.
        /// </remarks>
        public async Task<bool> ExistsRemoteAsync(ICalriNiaCloudFile cloudFile)
        {
            // False means either that the file is absent or that no provider matched. Only the
            // not-found event tells the two apart.
            if (!GetBestServiceByCloudIdentifier(cloudFile, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForFile?.Invoke(this, cloudFile);
                return false;
            }

            return await service.ExistsRemoteAsync(cloudFile);
        }

        public async Task<ICalriNiaCloudDirectory> CreateDirectoryAsync(ICalriNiaCloudDirectory cloudDirectory, string directoryName, ICalriNiaDirectory localTargetDirectory)
        {
            if (!GetBestServiceByCloudIdentifier(cloudDirectory, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForDirectory?.Invoke(this, cloudDirectory);

                // Unlike the other routed calls, this one raises the not-found event and then
                // throws.
                throw new Exception("ServiceNotFound. No matching cloud service is initialized");
            }

            return await service.CreateCloudDirectory(cloudDirectory, directoryName, localTargetDirectory);
        }

        public async Task<bool> DeleteFileAsync(ICalriNiaCloudFile cloudFile)
        {
            if (!GetBestServiceByCloudIdentifier(cloudFile, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForFile?.Invoke(this, cloudFile);
                return false;
            }

            return await service.DeleteCloudFile(cloudFile);
        }

        public async Task<bool> DeleteDirectoryAsync(ICalriNiaCloudDirectory cloudDirectory)
        {
            if (!GetBestServiceByCloudIdentifier(cloudDirectory, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForDirectory?.Invoke(this, cloudDirectory);
                return false;
            }

            return await service.DeleteCloudDirectory(cloudDirectory);
        }

        public async Task<bool> ExistsRemoteAsync(ICalriNiaCloudDirectory cloudDirectory)
        {
            if (!GetBestServiceByCloudIdentifier(cloudDirectory, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForDirectory?.Invoke(this, cloudDirectory);
                return false;
            }

            return await service.ExistsRemoteAsync(cloudDirectory);
        }

        public async Task<ICalriNiaCloudFile> CreateBinaryFileAsync(string fileName, byte[] content, ICalriNiaCloudDirectory cloudDirectory, ICalriNiaDirectory localTargetDirectory)
        {
            if (!GetBestServiceByCloudIdentifier(cloudDirectory, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForDirectory?.Invoke(this, cloudDirectory);
                return null;
            }

            return await service.CreateCloudFile(cloudDirectory, localTargetDirectory, fileName, content);
        }

        public ICalriNiaCloudFile GetCloudFileFromUrl(PreferredCloudBackend cloudBackend, ICalriNiaDirectory localTargetDirectory, String downloadUrl, String sourceFullDisplayPath, String directoryName, String fileName)
        {
            if (!GetBestServiceByIdentifier(cloudBackend, out ICalriNiaCustomCloudService service))
            {
                // Backend lookups carry no item, so subscribers only receive EventArgs.Empty.
                OnCloudServiceNotFoundForIdentifier?.Invoke(this, EventArgs.Empty);
                return null;
            }

            return service.GetCloudFileFromUrl(localTargetDirectory, downloadUrl, sourceFullDisplayPath, directoryName, fileName);
        }

        public bool TryGetRootDirectory(PreferredCloudBackend remoteCloudBackend, ICalriNiaDirectory localTargetDirectory, out ICalriNiaCloudDirectory cloudDirectory, params string[] subFolders)
        {
            // Null on every failure path. The method also returns false when a matching provider
            // yields no root directory.
            cloudDirectory = null;
            if (!GetBestServiceByIdentifier(remoteCloudBackend, out ICalriNiaCustomCloudService service))
            {
                OnCloudServiceNotFoundForIdentifier?.Invoke(this, EventArgs.Empty);
                return false;
            }

            cloudDirectory = service.GetRootDirectory(localTargetDirectory, subFolders);
            return cloudDirectory != null;
        }

        public ICalriNiaCloudDirectory GetDirectory(string directoryPath, bool isDisplayPath = true)
        {
            throw new NotImplementedException();
        }

        public string MapDisplayToSystemPath(string displayPath, PreferredCloudBackend preferredCloudBackend)
        {
            // No provider means the path comes back unchanged, and no not-found event is raised.
            if (!GetBestServiceByIdentifier(preferredCloudBackend, out ICalriNiaCustomCloudService service))
            {
                return displayPath;
            }

            return service.MapDisplayToSystemPath(displayPath);
        }
        #endregion


        #region PrivateFunctions

        private void RegisterCustomSubServices()
        {
            foreach (var item in _configuration.CustomCloudServiceConfigurations)
            {
                // The order must match the constructor of every implementation, because
                // Activator.CreateInstance selects the constructor from these arguments: this
                // coordinator, its configuration item, then the interface type.
                var cloudSericePair = new object[]
                {
                    this,
                    item,
                    typeof(ICalriNiaCustomCloudService)
                };

                if (!RegisterService(item.CustomCloudServiceImplementation, cloudSericePair))
                {
                    Debug.LogError($"Registration of {item.CustomCloudServiceImplementation} failed!");
                }
            }

            // Taken after the loop, so failed registrations are not part of the lifecycle set.
            _customServiceTypes = new HashSet<Type>(_customServices.Keys);
        }

        private bool RegisterServiceInternal(Type interfaceType, ICalriNiaCustomCloudService serviceInstance)
        {
            if (serviceInstance == null)
            {
                Debug.LogWarning($"Unable to add a {interfaceType.Name} service with a null instance.");
                return false;
            }

            // At most one service per interface type; a second registration for the same interface
            // is rejected.
            if (_customServices.ContainsKey(interfaceType))
            {
                Debug.LogError($"Unable to add a {interfaceType.Name} service, because there exists already one.");
                return false;
            }

            // The key interface must itself derive from IVeldeLinService. If it does not, the
            // instance is not stored and no events are attached.
            if (typeof(IVeldeLinService).IsAssignableFrom(interfaceType))
            {
                _customServices[interfaceType] = serviceInstance;
            }
            else
            {
                Debug.LogError($"Unable to register {interfaceType.Name}. Concrete type does not implement {nameof(IVeldeLinService)}.");
                return false;
            }

            // Register Events
            serviceInstance.UploadStartedEvent += CustomServiceUploadStarted;
            serviceInstance.UploadProgressUpdateEvent += CustomServiceUploadProgress;
            serviceInstance.UploadFinishedEvent += CustomServiceUploadCompleted;
            serviceInstance.UploadFailedEvent += CustomServiceUploadFailed;
            serviceInstance.UploadAbortedEvent += CustomServiceUploadTerminated;

            serviceInstance.DownloadStartedEvent += CustomServiceDownloadStarted;
            serviceInstance.DownloadProgressUpdateEvent += CustomServiceDownloadProgress;
            serviceInstance.DownloadFinishedEvent += CustomServiceDownloadCompleted;
            serviceInstance.DownloadFailedEvent += CustomServiceDownloadFailed;
            serviceInstance.DownloadAbortedEvent += CustomServiceDownloadTerminated;

            // This result event drives the initialization pipeline in OnSubServiceInitialized.
            serviceInstance.SelfInitializationResultEvent += OnSubServiceInitialized;

            return true;
        }

        #region Events

        #region Upload
        /// <summary>
        /// Forwarders pass the original sender through, so subscribers see the sub service that
        /// raised the event, not this coordinator.
        /// </summary>
        private void CustomServiceUploadStarted(object sender, UploadStartedEventArgs e)
        {
            UploadStartedEvent?.Invoke(sender, e);
        }

        private void CustomServiceUploadProgress(object sender, UploadProgressEventArgs e)
        {
            UploadProgressUpdateEvent?.Invoke(sender, e);
        }

        private void CustomServiceUploadCompleted(object sender, UploadFinishedEventArgs e)
        {
            UploadFinishedEvent?.Invoke(sender, e);
        }

        private void CustomServiceUploadFailed(object sender, UploadFailedEventArgs e)
        {
            UploadFailedEvent?.Invoke(sender, e);
        }

        private void CustomServiceUploadTerminated(object sender, UploadAbortedEventArgs e)
        {
            UploadAbortedEvent?.Invoke(sender, e);
        }
        #endregion

        #region Download
        private void CustomServiceDownloadStarted(object sender, DownloadStartedEventArgs e)
        {
            DownloadStartedEvent?.Invoke(sender, e);
        }

        private void CustomServiceDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgressUpdateEvent?.Invoke(sender, e);
        }

        private void CustomServiceDownloadCompleted(object sender, DownloadFinishedEventArgs e)
        {
            DownloadFinishedEvent?.Invoke(sender, e);
        }

        private void CustomServiceDownloadFailed(object sender, DownloadFailedEventArgs e)
        {
            DownloadFailedEvent?.Invoke(sender, e);
        }

        private void CustomServiceDownloadTerminated(object sender, DownloadAbortedEventArgs e)
        {
            DownloadAbortedEvent?.Invoke(sender, e);
        }
        #endregion

        #endregion

        #region Subservice Pipeline

        private void OnSubServiceInitialized(object sender, bool result)
        {
            // The sender must be the sub service itself; any other sender type makes this cast
            // throw.
            var castedSender = (ICalriNiaCustomCloudService)sender;

            // Remove Initialized service from the initialization pipeline to prevent recursions.
            if (_servicesToInitialize.Contains(castedSender))
            {
                _servicesToInitialize.Remove(castedSender);

                // and initialize, if it was initialized correctly.
                if (result)
                {
                    castedSender.Enable();
                }
            }

            // Completion is judged only once no service is pending. Every callback that arrives
            // while the set is empty repeats this check.
            if (_servicesToInitialize.Count != 0)
            {
                return;
            }

            // A single registered service that reports IsInitialized as false fails the whole
            // coordinator, even if all the others initialized.
            if (_customServices.Any(service => !service.Value.IsInitialized))
            {
                RaiseInitializationFailed();
                return;
            }

            OnInitializationCompletedSuccessfully();
        }

        /// <summary>
        /// Filter based on the service priority.
        /// Use this function to find the service with highest priority in the inputList.
        /// </summary>
        /// <param name="inputList"></param>
        /// <param name="service"></param>
        private bool TryFilterServiceByPriority(List<ICalriNiaCustomCloudService> inputList, out ICalriNiaCustomCloudService service)
        {
            // When reached from GetBestServiceByIdentifier the list is non-empty, because the
            // backend filter has already rejected empty results. The highest Priority value wins.
            service = inputList.MaxObject(s => s.Priority);
            return service != null;
        }

        /// <summary>
        /// Filter by the cloud service provider.
        /// Only returns services, that match the entered cloud provider.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="cloudIdentifier"></param>
        private bool TryFilterServiceByCloudIdentifier(ref List<ICalriNiaCustomCloudService> services, PreferredCloudBackend cloudIdentifier)
        {
            // An empty list fails even for Omit, so an empty provider set never yields a service.
            if (services.Count == 0)
            {
                return false;
            }

            // default state. We don't need a filter. Return all elements.
            if (cloudIdentifier == PreferredCloudBackend.Default)
            {
                return true;
            }

            // The caller's list is replaced by the filtered copy, and the result is true only if a
            // provider matched.
            services = services.Where(service => service.CompareIdentifier(cloudIdentifier)).ToList();

            return services.Any();
        }

        #endregion

        private bool GetBestServiceByCloudIdentifier(ICalriNiaCloudFile file, out ICalriNiaCustomCloudService result)
        {
            // The file must be non-null; a null file throws here before any not-found event is
            // raised.
            return GetBestServiceByIdentifier(file.PreferredCloudStorageBackend, out result);
        }


        private bool GetBestServiceByCloudIdentifier(ICalriNiaCloudDirectory directory, out ICalriNiaCustomCloudService result)
        {
            // The directory must be non-null, as with files.
            return GetBestServiceByIdentifier(directory.PreferredCloudStorageBackend, out result);
        }

        /// <summary>
        /// Lookup fails while _prefilteredServices is null, which holds until
        /// PrefilterCustomServices has run with at least one registered service. Every
        /// routed call before then takes its not-found path.
        /// </summary>
        private bool GetBestServiceByIdentifier(PreferredCloudBackend cloudBackend, out ICalriNiaCustomCloudService result)
        {
            if (_prefilteredServices == null)
            {
                result = null;
                return false;
            }

            // The filter reassigns this local list through ref, so _prefilteredServices keeps
            // every provider for later lookups. Example: providers with backend X and Priority 2,
            // backend X and Priority 5, and backend Y and Priority 9. A request for X returns the
            // Priority 5 provider, and Omit returns the Priority 9 one.
            var availableCloudServices = new List<ICalriNiaCustomCloudService>(_prefilteredServices);

            // 1. We need to check first if the cloud service provider is specified.
            // If we reach this error, we have not registered the cred. service accordingly.
            if (!TryFilterServiceByCloudIdentifier(ref availableCloudServices, cloudBackend))
            {
                result = null;
                return false;
            }

            // 2. Filter based on priority
            if (!TryFilterServiceByPriority(availableCloudServices, out ICalriNiaCustomCloudService tempService))
            {
                result = null;
                return false;
            }

            result = tempService;
            return true;
        }

        #endregion

        #endregion
    }
}
