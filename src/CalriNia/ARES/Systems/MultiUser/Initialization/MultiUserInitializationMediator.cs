/*
 * Connects the multi-user service to the services around it once the registry reports that all
 * services are registered. As the platform provider, user management and app world services finish
 * initializing, it passes the XR device model, the current user's display name and the app world
 * transform to the multi-user service. When the cloud service is ready, it requests storage
 * credentials over HTTP on a background task and decodes a base64 payload into bucket, key and
 * secret. It then hands these to the AWS sub-service on the main thread. The platform-change
 * subscription is made in Initialize and removed in OnDestroy.
 */
using System;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Http;

namespace CalriNia.ARES.Systems.MultiUser.Initialization
{
    /// <summary>
    /// Mediator that connects the multi-user service to the platform, user management, app world and cloud services
    /// </summary>
    public class MultiUserInitializationMediator : BaseCalnoDexMediator
    {

        /// <summary>
        /// Inspector toggle read by GetAwsApiKey to choose which embedded key is sent; production
        /// is the default.
        /// </summary>
        [SerializeField] private bool _useProductionKey = true;
        
        /// <summary>
        /// Stays null until OnAllServicesRegistered. The as-cast also gives null if the registered
        /// ICalriNiaMultiUserService is another type, and the platform handlers then return without
        /// doing anything.
        /// </summary>
        private MultiUserService _multiUserService;
        private ICalriNiaUserManagementService _userManagementService;
        /// <summary>
        /// Filled through the out parameter of TryGetSubService and later used only from callbacks
        /// queued to the main thread.
        /// </summary>
        private ICalriNiaAWSService _awsService;
        private ICalriNiaPlatformProvider _platformProvider;
        
        public override void Initialize()
        {
            base.Initialize();
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            // Subscribed before all services are registered so platform changes are seen from the
            // start; the handler ignores them until the multi-user service is known.
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
        }

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);

            if (PhotonNetwork.PhotonServerSettings == null)
            {
                // Registration continues after this warning; the missing settings are only logged.
                Debug.LogWarning("No Photon settings found ...");
            }
            
            // We are at a point where Photon is ready and all services registered
            _multiUserService = CalnoDex.GetService<ICalriNiaMultiUserService>() as MultiUserService;
            // Runs before the initialization callbacks are registered, so _userManagementService
            // and its event handlers are in place when UserManagementService_Initialized reads the
            // current user.
            RegisterUserManagementService();
            // The same handler serves both multi-user self-initialization and platform provider
            // completion, so the device model is set by whichever finishes last. Each call
            // re-checks that both references exist.
            RegisterToServiceSelfInitialization<ICalriNiaMultiUserService>(PlatformProviderAndMultiUser_Ready);
            RegisterToServiceInitializationCompleted<ICalriNiaPlatformProvider>(PlatformProviderAndMultiUser_Ready);
            RegisterToServiceInitializationCompleted<IVeldeLinWorldService>(AppWorldService_InitializationCompleted);
            RegisterToServiceInitializationCompleted<ICalriNiaUserManagementService>(UserManagementService_Initialized);
            RegisterToServiceInitializationCompleted<ICalriNiaGeneralCloudService>(CloudService_InitializationCompleted);
        }

        #region UserManagementService

        private void RegisterUserManagementService()
        {
            _userManagementService = CalnoDex.GetService<ICalriNiaUserManagementService>();
            _userManagementService.NewCurrentUser += UserManagementService_NewUser;
            _userManagementService.CurrentUserAccountPropertyUpdated += UserManagementService_CurrentUserAccountPropertyUpdated;
        }

        #endregion

        private void CloudService_InitializationCompleted(CalnoDex.ServiceRegistryEventArgs args)
        {
            if (!CalnoDex.GetService<ICalriNiaGeneralCloudService>()
                .TryGetSubService<ICalriNiaAWSService>(out _awsService))
            {
                Debug.LogError("Oh no! Could not get AWS Service!");
                return;
            }

            // Credentials are requested only when IsarUsage is not IsarOverNetwork; otherwise the
            // AWS service is looked up but receives no access data here.
            if(CalnoDex.IsarUsage != CalnoDex.IsarUsageType.IsarOverNetwork)
            {
                string apiKey = GetAwsApiKey();
                // The request runs on a thread-pool task so the main thread is not blocked; any
                // exception escaping it is reported through the request-error callback.
                Task.Run(async () =>
                {
                    try
                    {
                        await RequestAwsAuthenticationData(apiKey, AwsAuthenticationRequest_DataReceivedSuccess, AwsAuthenticationRequest_DataRequestedError, AwsAuthenticationRequest_DataParsingError);
                    }
                    catch (Exception e)
                    {
                        AwsAuthenticationRequest_DataRequestedError(e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Returns one of two embedded keys depending on _useProductionKey and logs a warning
        /// naming which one is in use.
        /// </summary>
        private string GetAwsApiKey()
        {
            string apiKey = "";
            if (_useProductionKey)
            {
                apiKey = "<PRODUCTION_API_KEY>";
                Debug.LogWarning("PRODUCTION KEY IS USED FOR AWS AUTHENTICATION !");
            }
            else
            {
                apiKey = "<DEVELOPMENT_API_KEY>";
                Debug.LogWarning("DEVELOPMENT KEY IS USED FOR AWS AUTHENTICATION !");
            }

            return apiKey;
        }

        private void AwsAuthenticationRequest_DataParsingError(string data)
        {
            // Called from the background task, so the log call is queued to run on the main
            // thread.
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                // Only the length of the payload is logged, not its content; a null payload logs
                // 0.
                Debug.LogError($"Failed to parse received json -> AWS Service is not usable!\nReceived {data?.Length ?? 0} characters", this);
            });
        }
        
        private void AwsAuthenticationRequest_DataRequestedError(string error)
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                Debug.LogError($"Failed to request AWS authentication data -> AWS Service is not usable!\nError: {error}", this);
            });
        }

        private void AwsAuthenticationRequest_DataReceivedSuccess(string bucket, string key, string secret)
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                // Queued to the main thread so the AWS service receives its access data there
                // rather than on the request task.
                _awsService.SetAccessData(bucket, key, secret);
            });
        }

        /// <summary>
        /// Posts apiKey as the request body. A non-success status goes to onRequestError as code,
        /// name and reason phrase, for example "500(InternalServerError) - " followed by the
        /// server's phrase.
        /// </summary>
        private async Task RequestAwsAuthenticationData(string apiKey, Action<string, string, string> onSucceeded, Action<string> onRequestError, Action<string> onJsonParseError)
        {
            var stringContent = new StringContent(apiKey);
            var result = await new HttpClient().PostAsync("https://auth-api.example/Prod", stringContent);

            if (!result.IsSuccessStatusCode)
            {
                string errorMessage = $"Request for AWS data failed with " +
                                      $"{string.Format("{0}({1}) - {2}", (int)result.StatusCode, result.StatusCode, result.ReasonPhrase)}";
                onRequestError?.Invoke(errorMessage);
                return;
            }

            // Default text so the parse-error callback still gets a message if reading the body
            // itself throws.
            string receivedData = "ReadAsStringAsync failed";

            try
            {
                receivedData = await result.Content.ReadAsStringAsync();
                
                // The body may arrive as a quoted JSON string, so surrounding quotes are trimmed
                // before base64 decoding.
                var base64EncodedBytes = System.Convert.FromBase64String(receivedData.Trim('"'));
                var arraySegment = new ArraySegment<byte>(base64EncodedBytes);
                
                // Expects at least three strings, in the order bucket, key, secret. Fewer entries
                // throw, and the catch below reports that as a parse error. Exceptions thrown
                // inside onSucceeded are also reported there.
                string[] resultStrings = new BinarySerializationProvider().ReadStringArray(ref arraySegment);
                string bucket = resultStrings[0];
                string key = resultStrings[1];
                string secret = resultStrings[2];
                onSucceeded(bucket, key, secret);
            }
            catch
            {
                onJsonParseError?.Invoke(receivedData);
            }
        }

        #region PlatformProviderChanged

        private void PlatformProviderAndMultiUser_Ready(CalnoDex.ServiceRegistryEventArgs eventargs)
        {
            // _ActiveXRPlatform comes from the base mediator; nothing is set until both it and the
            // multi-user service exist.
            if (_ActiveXRPlatform == null || _multiUserService == null)
            {
                return;
            }

            _multiUserService.SetDeviceModel(_ActiveXRPlatform.ActiveXRDevice.XRDeviceModel);
        }
        
        private void PlatformProvider_XrPlatformChanged(object sender, CalriNia.VeldeLin.Core.Platform.ICalriNiaXRPlatform xrPlatform)
        {
            if (_ActiveXRPlatform == null || _multiUserService == null)
            {
                return;
            }

            // Uses the device model of the platform passed with the event; the guard above still
            // requires an active platform and a multi-user service.
            _multiUserService.SetDeviceModel(xrPlatform.ActiveXRDevice.XRDeviceModel);
        }
        #endregion

        #region UserManagementServiceEvent
        
        /// <summary>
        /// The args parameter defaults to null so the method can also be called directly without
        /// registry arguments.
        /// </summary>
        private void UserManagementService_Initialized(CalnoDex.ServiceRegistryEventArgs args = null)
        {
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            SetUserName(currentUser);
        }
        
        private void UserManagementService_NewUser(ICalriNiaUserAccount newUser)
        {
            SetUserName(newUser);
        }
        
        private void UserManagementService_CurrentUserAccountPropertyUpdated(object sender, UserAccountPropertyEventArgs args)
        {
            UpdateUserName(args);
        }
        
        #endregion
        
        private void UpdateUserName(UserAccountPropertyEventArgs args)
        {
            // Only changes to the display-name property cause a rename; other property updates are
            // ignored.
            if (!(args.UserAccountProperty is IDisplayNameUserAccountProperty))
            {
                return;
            }
            
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            SetUserName(currentUser);
        }
        
        private void SetUserName(ICalriNiaUserAccount account)
        {
            // The display name is preferred. When it is null or empty, the user name from the
            // account credentials is used instead. The cast assumes the display-name property
            // wraps a string.
            string displayName = ((ICalriNiaUserAccountProperty<string>)_userManagementService.GetUserAccountProperty<IDisplayNameUserAccountProperty>(account)).Property;
            string userName = "";
            if(!string.IsNullOrEmpty(displayName))
            {
                userName = displayName;
            }
            else
            {
                userName = account.Credentials.UserName;
            }

            _multiUserService.ChangeDisplayName(userName);
        }

        private void AppWorldService_InitializationCompleted(
            CalnoDex.ServiceRegistryEventArgs eventargs)
        {
            var appWorldService = CalnoDex.GetService<IVeldeLinWorldService>();
            var appWorldTransform = appWorldService.AppWorldTransform;
            // Gives the multi-user service the app world's transform as its spatial reference.
            _multiUserService.SetAppWorldReference(appWorldTransform);
        }
        
        /// <summary>
        /// Removes the platform handler so the provider no longer calls into this destroyed
        /// mediator; the null check covers the case where Initialize never ran.
        /// </summary>
        private void OnDestroy()
        {
            if(_platformProvider != null)
                _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }
    }
}
