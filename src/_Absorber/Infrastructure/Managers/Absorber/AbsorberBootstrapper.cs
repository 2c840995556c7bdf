/*
 * Drives application startup for a Unity Netcode session. Start requires an XR injector and quits
 * with code 1 without one; otherwise it launches a per-frame slowdown monitor and the async start
 * sequence. StartAsync initializes XR for AR clients, applies the quality level and frame rate,
 * and puts the debug password into the connection data. It then subscribes to connection and
 * transport-failure events and picks dedicated server, UI solo host, UI client, or client-or-host
 * startup from the platform, settings, application mode flags and Play Mode clone tags. Every
 * network start is followed by SceneTransitionManager.StartAbsorber, and the disconnect handlers
 * quit with distinct exit codes unless running in the editor or with the debug GUI shown.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using _Absorber.Settings.Templates;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Unity.Multiplayer;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using ZLogger;
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.XRTools;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Managers.ViewerState;

namespace _Absorber.Infrastructure.Managers.Absorber
{
    [AbsLog]
    public class AbsorberBootstrapper : SerializedMonoBehaviour
    {
        public string debugPassword = string.Empty;
        
        /// <summary>
        /// When true, StartAsync takes the dedicated-server path even on a platform that is not a
        /// dedicated server, including forcing quality level 0.
        /// </summary>
        [SerializeField] 
        private bool dedicatedServerOverride = false;

        private bool _netStatusReady = false;
        private bool _deviceStatusReady = false;

        /// <summary>
        /// Odin serialization lets an interface-typed implementation be assigned in the inspector.
        /// Start quits when it is null, and StartAsync only initializes and enables it in ARClient
        /// mode.
        /// </summary>
        [OdinSerialize]
        public IXRServiceInjector ActiveInjector;

        // There is no bandwidth or GPU power limitation, we run as fast as possible for consistent position updates, keep low for settings manager test
        private const int DefaultTickRate = 60;
        // Headless servers don't need much tick rate
        private const int HeadlessDefaultTickRate = 30;

        /// <summary>
        /// Used together with the loopback address by UI solo host mode; unlike the other start
        /// paths it is not read from settings.
        /// </summary>
        private const int SoloPort = 25565;
        
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AbsorberBootstrapper>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration so a logger cached from a previous play session is
        /// dropped and recreated on next use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<AbsorberBootstrapper>());
            }
        }

        private void Start()
        {
            if (ActiveInjector == null)
            {
                Logger.Critical(this, $"Could not load XR Injector! Application will now close!");
                Application.Quit(1);
                return;
            }

            // Both loops are tied to this object's destruction: the monitor through
            // destroyCancellationToken, the start sequence through UniTask's destroy token.
            DetectSlowdown(destroyCancellationToken).Forget();
            StartAsync(this.GetCancellationTokenOnDestroy()).Forget();
        }

        public void SetNetStatusReady()
        {
            _netStatusReady = true;
        }
        
        public void SetDeviceStatusReady()
        {
            _deviceStatusReady = true;
            Logger.Information(this, "Display Device Ready, Starting Absorber");
        }

        private async UniTaskVoid StartAsync(CancellationToken token)
        {
            // Settings may be null. Later reads in this method fall back with ?. and ??, so the
            // quality level becomes 0 and HideDebugGUI counts as true when settings are missing.
            AppSettings settings = ApplicationSettingsManager.Instance.Settings;
            // XR is awaited before any networking is configured, so an AR client has XR running
            // before it connects.
            if (ApplicationSettingsManager.Instance.ApplicationMode == ApplicationMode.ARClient)
            {
                await ActiveInjector.InitializeXR();
                ActiveInjector.EnableXR();
            }
            
            QualitySettings.SetQualityLevel(settings?.QualityLevel ?? 0);

            // Set config data for password connection approval
            NetworkManager.Singleton.NetworkConfig.ConnectionData = System.Text.Encoding.UTF8.GetBytes(debugPassword);

            // The handlers are attached before any start call, so failures during the first
            // connection attempt already reach them.
            NetworkManager.Singleton.OnConnectionEvent += OnConnectionEvent;
            NetworkManager.Singleton.OnTransportFailure += OnTransportFailure;

            // A headless build follows the network tick rate when a tick system exists and
            // otherwise uses 30. For example, a tick rate of 20 gives a target frame rate of 20,
            // because the rate is truncated to int.
            if (PlatformUtils.IsRunningHeadless)
            {
                int headlessTickRate = HeadlessDefaultTickRate;
                if (NetworkManager.Singleton != null && NetworkManager.Singleton.NetworkTickSystem != null)
                {
                    headlessTickRate = (int)NetworkManager.Singleton.NetworkTickSystem.TickRate;
                }
                Application.targetFrameRate = headlessTickRate;
            }
            else
            {
                Application.targetFrameRate = DefaultTickRate;
            }
            
            // Clone Profile Role Tag Detection
            string[] clonedRoles = Unity.Multiplayer.Playmode.CurrentPlayer.ReadOnlyTags();
            // Any of the three tags counts as skipping the debug UI. The UIClient and
            // SkipDebugUIClient tags also steer which start path runs below.
            bool hasSkipUIRole = clonedRoles.Contains("SkipDebugUI") || clonedRoles.Contains("UIClient") || clonedRoles.Contains("SkipDebugUIClient");

            if (PlatformUtils.IsDedicatedServer || this.dedicatedServerOverride)
            {
                QualitySettings.SetQualityLevel(0); // Low
                // Dedicated server is headless, we won't be re-enabling the injector.
                await StartDedicatedServer(token);
            }
            else
            {
                // A session is started automatically only when the debug GUI is hidden, or
                // settings are missing, or a skip tag is present. Otherwise this method starts no
                // network session.
                if ((settings?.HideDebugGUI ?? true) || hasSkipUIRole)
                {
                    if (hasSkipUIRole && settings != null)
                    {
                        // Writing true into the live settings makes later checks, such as
                        // OnTransportFailure and OnClientStopped, treat this instance as having no
                        // debug GUI.
                        settings.HideDebugGUI = hasSkipUIRole;
                    }
                    
                    // UI mode is chosen by the UIClient flag or tag. Inside it, the UIServer flag
                    // selects the solo host, and everything else becomes a UI client that connects
                    // to the configured server.
                    if (ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.UIClient) || 
                        clonedRoles.Contains("UIClient"))
                    {
                        Signal.Send(StreamId.CommandStream.COMMANDPALETTE, true);
                    
                        if (ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.UIServer))
                        {
                            StartUISoloHost();
                        }
                        else
                        {
                            StartUIClient();
                        }
                    }
                    else
                    {
                        // For the non-UI path, the SkipDebugUIClient tag starts UI client
                        // initialization only after the client or host has already been started.
                        Signal.Send(StreamId.CommandStream.COMMANDPALETTE, true);
                        
                        // Check for clone tag to start UI client
                        StartClientOrHost();
                        if (clonedRoles.Contains("SkipDebugUIClient"))
                        {
                            ClientModeStateManager.Instance.InitializeUIClient().Forget();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// UI client state initialization is started without awaiting it. The transport is then
        /// pointed at the configured server and a plain client is started.
        /// </summary>
        private void StartUIClient()
        {
            Logger.Information(this, "Launching in UIClient Mode");
            ClientModeStateManager.Instance.InitializeUIClient().Forget();
                    
            SetTransportLayer();
            StartClient();
        }
        
        private void StartUISoloHost()
        {
            Logger.Information(this, "Launching in UI Solo Host Mode");
            ClientModeStateManager.Instance.InitializeUIClient().Forget();
                    
            SetupTransportForHost();
            NetworkManager.Singleton.StartHost();
            SceneTransitionManager.Instance.StartAbsorber();
        }
        
        private void SetTransportLayer()
        {
            // Without settings, the transport keeps the address it already has.
            if (ApplicationSettingsManager.Instance.Settings == null)
            {
                return;
            }

            SetupTransportLayerInternal(
                ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerIP,
                ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerPort
            );
        }

        private void SetupTransportForHost()
        {
            SetupTransportLayerInternal(IPAddress.Loopback.ToString(), SoloPort);
        }

        /// <summary>
        /// Replaces the whole ConnectionData of the first UnityTransport found in the loaded
        /// scenes, using the same ip for connecting and listening. It needs such a transport to
        /// exist.
        /// </summary>
        private static void SetupTransportLayerInternal(string ip, ushort port)
        {
            UnityTransport unityTransport = FindFirstObjectByType<UnityTransport>();
            unityTransport.ConnectionData = new UnityTransport.ConnectionAddressData
            {
                Address = ip,
                Port = port,
                ServerListenAddress = ip
            };
        }

        /// <summary>
        /// Host is chosen when settings mark the player as host, when the Play Mode role mask is
        /// exactly ClientAndServer (not just containing it), or when DeveloperMode is set. Any
        /// other case starts a plain client.
        /// </summary>
        private void StartClientOrHost()
        {
            // Transport layer must be set on each client
            SetTransportLayer();

            // Get active role for headless clients using tag
            // Yeah, this is a bit scuffed, but it works.
            MultiplayerRoleFlags activeRole = MultiplayerRolesManager.ActiveMultiplayerRoleMask;
            if (ApplicationSettingsManager.Instance.Settings?.PlayerSettings.IsHost == true || 
                activeRole == MultiplayerRoleFlags.ClientAndServer ||
                ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.DeveloperMode))
            {
                Logger.Information(this, "Launching in Host Mode");
                NetworkManager.Singleton.StartHost();
                SceneTransitionManager.Instance.StartAbsorber();
                return;
            }
            
            Logger.Information(this, "Launching in ARClient Mode");
            StartClient();
        }

        private void StartClient()
        {
            NetworkManager.Singleton.StartClient();
            // Scene Transitions are handled by the server, scene transition messages are sent from there
            SceneTransitionManager.Instance.StartAbsorber();
        }

        /// <summary>
        /// Waits one frame and stops on cancellation before configuring the transport. It reads IP
        /// and port from settings directly instead of going through SetTransportLayer.
        /// </summary>
        private async UniTask StartDedicatedServer(CancellationToken token)
        {
            await UniTask.NextFrame(token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            UnityTransport unityTransport = FindFirstObjectByType<UnityTransport>();
            unityTransport.ConnectionData = new UnityTransport.ConnectionAddressData
            {
                // Port usually taken by local solo session - ideally we should find both instances and ignore them.
                Address = ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerIP,
                Port = ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerPort,
                ServerListenAddress = ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerIP
            };
            Logger.Information(this, "Launching in Dedicated Mode");
            NetworkManager.Singleton.StartServer();
            // Scene Transitions are handled by the server, visual scenes will remain unloaded
            SceneTransitionManager.Instance.StartAbsorber();
        }

        /// <summary>
        /// Only a disconnect of this instance's own client on a non-server counts. A host is a
        /// server, so it never reaches OnClientStopped, and other clients' events are ignored.
        /// </summary>
        private void OnConnectionEvent(NetworkManager manager, ConnectionEventData data)
        {
            if (data.EventType != ConnectionEvent.ClientDisconnected ||
                data.ClientId != manager.LocalClientId ||
                manager.IsServer)
            {
                return;
            }

            OnClientStopped();
        }

        private static void OnTransportFailure()
        {
            // If we are showing UI, transport losing connection at start of game is expected
            if (Application.isEditor || !(ApplicationSettingsManager.Instance.Settings?.HideDebugGUI ?? true))
            {
                return;
            }

            // Missing settings count as a hidden GUI, so a player build without settings quits
            // here on transport failure.
            Logger.ZLogInformation($"Transport failed! Check IP Address and port of server, quitting with exit code {ExitCodes.TRANSPORT_FAILURE}");
            Application.Quit((int)ExitCodes.TRANSPORT_FAILURE);
        }

        /// <summary>
        /// Logs the disconnect reason when one is set, then applies the same editor and debug-GUI
        /// rule as OnTransportFailure before quitting with CLIENT_STOPPED.
        /// </summary>
        private void OnClientStopped()
        {
            string reason = NetworkManager.Singleton.DisconnectReason;
            if (!string.IsNullOrWhiteSpace(reason))
                Logger.ZLogInformation($"Client disconnected from server: {reason}");
            
            // If we are showing UI, server shutting down on client is expected.
            if (Application.isEditor || !(ApplicationSettingsManager.Instance.Settings?.HideDebugGUI ?? true))
            {
                return;
            }
            
            Logger.ZLogInformation($"Client lost connection! Quitting with exit code {ExitCodes.CLIENT_STOPPED}");
            Application.Quit((int)ExitCodes.CLIENT_STOPPED);
        }

        /// <summary>
        /// Checks Time.deltaTime once per frame until the token is cancelled. Over 5 s logs a
        /// warning and over 1 s a debug entry; for example, 2.5 s logs "longer than 2500ms" at
        /// debug level.
        /// </summary>
        private async UniTaskVoid DetectSlowdown(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                float deltaTime = Time.deltaTime;

                if (deltaTime > 5)
                {
                    Logger.Warning(this, $"Frame took longer than {deltaTime * 1000}ms to load");
                }
                // General alerts for frames that took longer than set minimum
                else if (deltaTime > 1)
                {
                    Logger.Debug(this, $"Frame took longer than {deltaTime * 1000}ms to load");
                }

                await UniTask.NextFrame(token);
            }
        }
    }
}
