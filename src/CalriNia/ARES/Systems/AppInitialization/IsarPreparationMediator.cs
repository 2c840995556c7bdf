/*
 * Reinitializes the remote-streaming XR loader once a registration response supplies a signaling
 * port, then picks a preconfigured platform setup for the streaming device. Start subscribes to
 * the loader's connection-state changes and to the command mediator's registration response. An
 * integer response becomes the signaling override, and a main-thread coroutine restarts the
 * loader, sets the ready flag and raises the ready and switching events. When settings are
 * available, the stored headset name (or the default) chooses a container; a later connection
 * chooses one by the remote's name. Choosing a container fills the connection info, maps the
 * remote version to a space client version, selects bandwidth options, hands the setup to the
 * platform provider and stores the headset name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Calrinia.Stream;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.CommandLineArgumentParsing;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.Isar;
using CalriNia.Isar.Native;
using CalriNia.Services.AWSService;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using UnityEngine.XR.Management;
using Zenject;

namespace CalriNia.ARES.Systems.AppInitialization
{
	public class IsarPreparationMediator : MonoBehaviour
	{
		/// <summary>
		/// Category and key of the stored headset name: LoadHeadset reads this key from the
		/// category's parsed settings and SaveHeadset writes it.
		/// </summary>
		private const string CATEGORY_NAME                = "General";
		private const string STREAM_SIGNALING_SETTING_KEY = "StreamSignalingSetting";

		/// <summary>
		/// Searched in order by SetTargetPlatform; the first entry whose StreamVersion equals the
		/// remote version sets SpaceClientVersion, and no match leaves the previous value.
		/// </summary>
		[SerializeField]
		private List<StreamToSpaceVersionData> _streamToSpaceVersionDataList;

		/// <summary>
		/// Becomes true only at the end of InitLocal; until then SetStreamBitrate ignores calls.
		/// </summary>
		public bool IsarInitializedAndReady;

		private readonly string _configPath = Application.streamingAssetsPath + "/remoting-config.cfg";

		/// <summary>
		/// Used when no headset setting is stored and as the container name to fall back to when no
		/// container matches the requested identifier.
		/// </summary>
		private const string DEFAULT_SAVED_DEVICE = "HoloLens 2";

		/// <summary>
		/// Replaced by the integer content of the registration response.
		/// </summary>
		private int _assignedSignalingPort = 9999;

		/// <summary>
		/// This status is not realiable yet.
		/// </summary>
		private IsarConnectionStatus _currentConnectionStatus;

		private IsarXRLoader        _isarLoader;
		private SpectatorView_Facade _spectatorViewFacade;

		[HeaderAttribute("Update Used Isar Device")]
		[SerializeField] private DeviceModel                      editorIsarMode                  = DeviceModel.HoloLens_2;
		private                  DeviceModel                      _currentInitializationPlatform  = DeviceModel.HoloLens_2;
		/// <summary>
		/// The container selected by the most recent SetTargetPlatform call.
		/// </summary>
		private                  IsarPlatformInitializerContainer _targetContainer;
		[SerializeField] private List<IsarPlatformInitializerContainer> _preconfiguredContainers = new List<IsarPlatformInitializerContainer>();

		private List<IsarBandwidthData>    _currentIsarBandwidthConfig;
		private StreamConnectionInfo _streamConnectionInfo;
		private CloudHandler _cloudConfigurationHandler;


		public event Action<IsarConnectionStatus> OnConnectionChanged;

		public event Action OnIsarInitializedAndReady;
		public event Action OnXrLoaderSwitchingStarted;
		public event Action OnXrLoaderSwitchingFinished;
		public event Action SignalingPortChanged;

		public List<IsarPlatformInitializerContainer> PreconfiguredContainers => _preconfiguredContainers;

		/// <summary>
		/// The assigned Port for SignalingConfig. If the Port is not assigned yet, the default value is 9999.
		/// </summary>
		public int AssignedSignalingPort => _assignedSignalingPort;
		public Version SpaceClientVersion { get; private set; }

		/// <summary>
		/// This status is not realiable yet.
		/// </summary>
		public IsarConnectionStatus ConnectionStatus
		{
			get => _currentConnectionStatus;
			// Listeners are not called inline but queued on the main thread, each receiving the
			// value captured here.
			private set
			{
				_currentConnectionStatus = value;
				VeldeLin.Core.Application.CalnoDex.EnqueueActionToMainThreadQueue(() => { OnConnectionChanged?.Invoke(value); });
			}
		}

		public List<IsarBandwidthData> CurrentIsarBandwidthConfig => _currentIsarBandwidthConfig;

		private VeldeLin.Core.Services.ICalriNiaPlatformProvider PlatformProvider => VeldeLin.Core.Application.CalnoDex.PlatformProvider;

		public StreamConnectionInfo StreamConnectionInfo => _streamConnectionInfo;

		[Inject]
		private void Inject(SpectatorView_Facade spectatorViewFacade)
		{
			_spectatorViewFacade = spectatorViewFacade;
		}

		[Inject]
		private CommandLineArgsMediator _commandMediator;

		[Inject]
		private SessionWindowHandler    _sessionWindowHandler;

		[Inject]
		private SettingsManager _settingsManager;

		private void Awake()
		{
			IsarInitializedAndReady = false;
		}

		private async void Start()
		{
			StartCoroutine(nameof(StartInit));
		}

		private VeldeLin.Core.Services.ICalnoDexSettingsProvider _settingsService;

		/// <summary>
		/// Either subscription is skipped when its source is null; OnDisable removes both.
		/// </summary>
		private void StartInit()
		{
			_settingsService = VeldeLin.Core.Application.CalnoDex.ApplicationSettingsProvider;
			_isarLoader      = XRGeneralSettings.Instance.Manager.activeLoader as IsarXRLoader;
			if (_isarLoader != null)
			{
				_isarLoader.ConnectionStateChanged += IsarLoader_OnConnectionStateChanged;
			}

			if (_commandMediator != null)
			{
				_commandMediator.ReceivedRegistrationResponse += CommandMediator_ReceivedRegistrationResponse;
			}
		}

		private void SettingsManager_SettingsInitialized()
		{
			// Detaching first makes this one-shot; InitLocal also calls it directly when settings
			// are already initialized.
			_settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
			SetTargetPlatform(LoadHeadset());
		}

		/// <summary>
		/// Only the first response is handled, because the handler detaches itself before parsing;
		/// non-integer content is ignored and leaves the port at its previous value.
		/// </summary>
		private async void CommandMediator_ReceivedRegistrationResponse(ServerResponseMessage registrationResponse)
		{
			_commandMediator.ReceivedRegistrationResponse -= CommandMediator_ReceivedRegistrationResponse;
			if (Int32.TryParse(registrationResponse.Content, out var signalingPort))
			{
				_assignedSignalingPort = signalingPort;
				// Set before the loader is reinitialized below.
				_isarLoader.SignalingConfigOverride = new SignalingConfig(signalingPort);
				await InitLocalAsync();
				
				// InitLocalAsync returns once the coroutine has started, so this event can fire
				// before OnIsarInitializedAndReady.
				OnSignalingPortChanged();
			}
		}

		private async UniTask InitLocalAsync()
		{
			await UniTask.Yield();

			// StartCoroutine must run on Unity's main thread, so the continuation moves there
			// first.
			await UniTask.SwitchToMainThread();
			StartCoroutine(nameof(InitLocal));
		}

		/// <summary>
		/// Subsystems are stopped and the loader deinitialized before the new initialization is
		/// awaited; subsystems restart only if it completed, but the ready flag is set either way.
		/// </summary>
		private IEnumerator InitLocal()
		{
			OnXrLoaderSwitchingStarted?.Invoke();
			var xrManager = XRGeneralSettings.Instance.Manager;
			xrManager.StopSubsystems();
			xrManager.DeinitializeLoader();
			yield return xrManager.InitializeLoader();
			if (xrManager.isInitializationComplete)
			{
				xrManager.StartSubsystems();
			}

			IsarInitializedAndReady = true;
			if (_settingsService.IsInitialized)
			{
				SettingsManager_SettingsInitialized();
			}
			else
			{
				_settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
			}

			// If settings were not yet initialized, these events are raised before any platform
			// has been applied.
			OnIsarInitializedAndReady?.Invoke();
			OnXrLoaderSwitchingFinished?.Invoke();
		}

		private void OnSignalingPortChanged()
		{
			SignalingPortChanged?.Invoke();
		}
		
		/// <summary>
		/// Only Connected selects a platform, using the remote's name; every other state is
		/// reported as Disconnected.
		/// </summary>
		private void IsarLoader_OnConnectionStateChanged(IsarConnectionState connectionState)
		{
			if (connectionState == IsarConnectionState.Connected)
			{
				ConnectionStatus = IsarConnectionStatus.Connected;
				SetTargetPlatform(_isarLoader.RemoteName);
			}
			else
			{
				ConnectionStatus = IsarConnectionStatus.Disconnected;
			}
		}
		
		private void SetTargetPlatform(string platformIdentifier)
		{
			// Without connection info, the previously stored connection info is what the bandwidth
			// options are derived from below.
			if (_isarLoader.ConnectionInfo != null)
			{
				_streamConnectionInfo.RemoteName     = _isarLoader.RemoteName;
				_streamConnectionInfo.ConnectionInfo = _isarLoader.ConnectionInfo.Value;
				var clientVersion = IsarVersion.ToSystemVersion(_streamConnectionInfo.ConnectionInfo.remoteVersion);
				// Equality uses System.Version, so if the remote version converts to 1.2.0, an
				// entry "1.2" does not match, since the missing build part compares lower.
				foreach (var version in _streamToSpaceVersionDataList)
				{
					if (version.CompareVersion(clientVersion) == 0)
					{
						SpaceClientVersion = Version.Parse(version.SpaceVersion);
						break;
					}
				}
			}

			// Exact name match, first container wins on duplicates; an unknown identifier falls
			// back to the default device's container.
			_targetContainer = _preconfiguredContainers.FirstOrDefault(container => container.Setup.DeviceName == platformIdentifier);
			if (_targetContainer == null)
			{
				Debug.LogError("Did not receive known platform. Set to Default platform.");
				_targetContainer = _preconfiguredContainers.FirstOrDefault(container => container.Setup.DeviceName == DEFAULT_SAVED_DEVICE);
			}

			Debug.Log($"Loading Config of {_targetContainer.Setup.DeviceModel}");

			_streamConnectionInfo.RemoteDevice   = _targetContainer.Setup.DeviceModel;
			_currentIsarBandwidthConfig          = _targetContainer.Setup.GetBandwidthOptions(_streamConnectionInfo.ConnectionInfo);
			Debug.Log($"Codec In Use is {_streamConnectionInfo.ConnectionInfo.codecInUse}");
			_targetContainer.Setup.StreamConnectionInfo = _streamConnectionInfo;

			// A failure is only logged; the remaining steps still run.
			if (!PlatformProvider.TryInitializeExternal(_targetContainer.Setup))
			{
				Debug.LogError("Could not initialize Platform Provider manually..");
			}

			if (!_targetContainer.Setup.DeviceName.Equals(_currentInitializationPlatform))
			{
				_currentInitializationPlatform = _targetContainer.Setup.DeviceModel;
				// The requested identifier is stored, not the fallback container's name.
				SaveHeadset(platformIdentifier);
			}
		}

		/// <summary>
		/// Returns the first setting with the key, cast to string, or the default device when the
		/// key is absent.
		/// </summary>
		private string LoadHeadset()
		{
			var settings = _settingsService.GetParsedSettingsContainer(CATEGORY_NAME).Settings;

			foreach (var setting in settings)
			{
				if (setting.Key == STREAM_SIGNALING_SETTING_KEY)
				{
					return (string)setting.Value;
				}
			}

			return DEFAULT_SAVED_DEVICE;
		}

		private void SaveHeadset(string headsetModel)
		{
			// Every change is written to storage at once.
			_settingsManager.SetSettingsValue(CATEGORY_NAME, STREAM_SIGNALING_SETTING_KEY, headsetModel, typeof(string));
			_settingsManager.SaveAllSettings();
		}

		/// <summary>
		/// Does nothing until the loader exists and its reinitialization has finished.
		/// </summary>
		public void SetStreamBitrate(long bitrate)
		{
			if (_isarLoader == null || !IsarInitializedAndReady)
			{
				return;
			}

			Debug.Log($"Set Stream Bitrate to '{bitrate}'", gameObject);
			_isarLoader.SetBitrate(bitrate);
		}

		/// <summary>
		/// Start runs once, so re-enabling this component does not subscribe again.
		/// </summary>
		private void OnDisable()
		{
			if (_commandMediator != null)
			{
				_commandMediator.ReceivedRegistrationResponse -= CommandMediator_ReceivedRegistrationResponse;
			}

			if (_isarLoader != null)
			{
				_isarLoader.ConnectionStateChanged -= IsarLoader_OnConnectionStateChanged;
			}
		}

		/// <summary>
		/// If no container has the editor mode, a null identifier is passed and the default
		/// device's container is used.
		/// </summary>
		private void ApplySetting()
		{
			var editor = _preconfiguredContainers.FirstOrDefault(container => container.Setup.DeviceModel == editorIsarMode);
			SetTargetPlatform(editor?.Setup.DeviceName);
		}
	}
}
