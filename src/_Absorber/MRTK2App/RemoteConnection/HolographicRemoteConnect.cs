/*
 * Connects the app to a HoloLens over Holographic Remoting and draws a debug IMGUI panel for
 * starting remoting and Netcode networking. After MRTK initialises, Start either starts remoting
 * or reports the device ready at once. With the debug GUI hidden, StartRemoting launches a polling
 * loop that turns connection-state changes into handler calls, plus a retry chain of
 * AttemptRemoteConnection and RemotingConnectionTimeout. That chain shares _timeoutSource,
 * _isDeviceReady and _currentConnectionAttempts, and a disconnect cancels the running chain before
 * starting a fresh one. OnGUI edits the remote address and the host IP and port, writes them to
 * the UnityTransport, and starts client, host or server modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _Absorber.Core.Config;
using _Absorber.Core.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.FileUtility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.OpenXR.Remoting;
using Microsoft.MixedReality.Toolkit;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Profiling.Memory;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.MRTK2App.RemoteConnection
{
    [AbsLog]
    public class HolographicRemoteConnect : MonoBehaviour
    {
        /// <summary>
        /// Address shown in the remote-render field of the debug panel; when the debug GUI is
        /// hidden, StartRemoting overwrites it from the HoloLens IP setting.
        /// </summary>
        [SerializeField] 
        string RemoteRenderIP = string.Empty;
        /// <summary>
        /// Attempts allowed before giving up. The counter starts at -1 and each attempt adds one
        /// before connecting. With 2, the first run gets three tries (counter -1, 0, 1) and is
        /// refused at 2; after a success the counter is 0, so a reconnect gets two.
        /// </summary>
        [SerializeField]
        [Range(0, 10)]
        int MaxRetryAttempts = 2;
        /// <summary>
        /// Seconds RemotingConnectionTimeout waits for a connection before disconnecting and
        /// retrying.
        /// </summary>
        [SerializeField]
        [Range(2, 20)]
        int RemotingTimeout = 5;

        
        /// <summary>
        /// Defaults for the player connection; StartRemoting overwrites the bitrate, the host name
        /// when the GUI is hidden, and the codec when the setting parses.
        /// </summary>
        [SerializeField]
        [Tooltip("The configuration information for the remote connection.")]
        RemotingConnectConfiguration remotingConfiguration = new()
                                                             {
                                                                 RemotePort = 8265,
                                                                 MaxBitrateKbps = 20000,
                                                                 VideoCodec = RemotingVideoCodec.H265,
                                                                 AudioCaptureMode = RemotingAudioCaptureMode.AppPlayback,
                                                             };

        /// <summary>
        /// Raised with true on each successful remoting connection, or straight away from Start
        /// when remoting is not started.
        /// </summary>
        public UnityEvent<bool> onDeviceReady = new UnityEvent<bool>();

        /// <summary>
        /// Source for the current retry chain. StartRemoting and AppRemoting_Disconnecting replace
        /// it with one linked to the destroy token, and RemotingConnectionTimeout reads this field
        /// rather than its own token when it retries.
        /// </summary>
        CancellationTokenSource _timeoutSource = new();

        /// <summary>
        /// -1 means no attempt has been made yet; see MaxRetryAttempts for how it counts.
        /// </summary>
        int _currentConnectionAttempts = -1;
        /// <summary>
        /// Set while a Start*Async method runs so OnGUI draws nothing.
        /// </summary>
        bool hideUI;
        /// <summary>
        /// Looked up on first need in OnGUI and cached.
        /// </summary>
        UnityTransport _transportLayer;
        /// <summary>
        /// Typing "init" into the Host IP field replaces it with the detected local address.
        /// </summary>
        string HostIP = "127.0.0.1";
        ushort _netcodePort = PortsConventions.NetCode;
        /// <summary>
        /// Set by the connected handler or by Start's no-remoting path and cleared on disconnect;
        /// RemotingConnectionTimeout waits on it.
        /// </summary>
        bool _isDeviceReady;
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<HolographicRemoteConnect>());
        /// <summary>
        /// Runs at subsystem registration before each play session. If a logger was already
        /// created, the Lazy is replaced so the static logger is fetched again instead of reusing
        /// the earlier run's instance.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                    _loggerLazy = new(() => ZLog.GetLogger<HolographicRemoteConnect>());
        }

        IEnumerator Start()
        {
            // No need to do anything for non MRTK2 Build OR the default headless build. 
            if (PlatformUtils.IsRunningHeadless) yield break;

            // In UI client mode the coroutine ends here, so neither remoting nor onDeviceReady is
            // set up.
            if (ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.UIClient))
            {
                _Absorber.Core.Extensions.Logging.ZLogExtensions.Debug(Logger, this, $"Aborting {nameof(HolographicRemoteConnect)} as Application mode is {ApplicationSettingsManager.Instance.ApplicationMode}");
                yield break;
            }
            
            // Waits for MRTK, then one more real-time second, before reading settings.
            yield return new WaitUntil(() => MixedRealityToolkit.IsInitialized);
            yield return new WaitForSecondsRealtime(1f);
            _netcodePort = ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerPort;

            // Remoting starts only when the debug GUI is hidden and a HoloLens address is
            // configured; otherwise the device is reported ready at once and the panel is used
            // instead.
            if (ApplicationSettingsManager.Instance.Settings.HideDebugGUI &&
                !string.IsNullOrEmpty(ApplicationSettingsManager.Instance.Settings.PlayerSettings.HololensIpAddress))
                StartRemoting();
            else
            {
                _isDeviceReady = true;
                onDeviceReady?.Invoke(true);
            }
        }
        
        private void StartRemoting()
        {
            // In the editor nothing is started, whether the call comes from Start or from the
            // panel's Connect button.
            if (Application.isEditor) return;
            
            var applicationSettings = ApplicationSettingsManager.Instance.Settings;
            if (applicationSettings.HideDebugGUI)
            {
                RemoteRenderIP = remotingConfiguration.RemoteHostName = applicationSettings.PlayerSettings.HololensIpAddress;
            }

            // Bitrate always comes from settings. The codec string is parsed by enum name,
            // case-sensitively: "H265" selects H265, while "h265" fails and keeps the current
            // codec.
            var maxBit = applicationSettings.PlayerSettings.HololensBitRate;
            var videoCodec = remotingConfiguration.VideoCodec;
            if (Enum.TryParse(typeof(RemotingVideoCodec), applicationSettings.PlayerSettings.HololensVideoCodec, out var hololensVideo))
            {
                videoCodec = (RemotingVideoCodec) hololensVideo;
            }

            remotingConfiguration.MaxBitrateKbps = maxBit;
            remotingConfiguration.VideoCodec = videoCodec;

            // Marks remoting as started so the panel button shows Disconnect and quitting
            // disconnects.
            connected = true;
            
            // With the panel visible there is a single connect call and CONNECTED_TO_HOST is
            // raised immediately, with no polling, retry or timeout.
            if (!applicationSettings.HideDebugGUI)
            {
                AppRemoting.StartConnectingToPlayer(remotingConfiguration);
                AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.CONNECTED_TO_HOST);
            }
            else
            {
                // Polling starts before the first attempt so that a Connected change can set
                // _isDeviceReady and end the timeout wait.
                DetectAppRemotingStateChange().Forget();
                // The first attempt runs under _timeoutSource, linked to the destroy token, so a
                // later disconnect cancels it before starting a new chain.
                _timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(this.destroyCancellationToken);
                var token = _timeoutSource.Token;
                AttemptRemoteConnection(token).Forget();
            }
        }

        /// <summary>
        /// Polls the remoting state every 500 ms and calls a handler only on a change into
        /// Connected or Disconnected; other states are just recorded. Because state starts as
        /// Disconnected, an initial Disconnected reading triggers nothing, while Connecting
        /// followed by Disconnected does call AppRemoting_Disconnecting.
        /// </summary>
        async UniTaskVoid DetectAppRemotingStateChange()
        {
            var state = ConnectionState.Disconnected;

            // this != null uses Unity's destroyed-object check; the destroy token also cancels the
            // delay below.
            while (this != null && !this.destroyCancellationToken.IsCancellationRequested)
            {
                AppRemoting.TryGetConnectionState(out var currentState, out var reason);
                if (currentState != state)
                {
                    if (currentState == ConnectionState.Connected)
                        AppRemoting_Connected();
                    else if (currentState == ConnectionState.Disconnected)
                        AppRemoting_Disconnecting(reason);

                    state = currentState;
                    
                    Logger.Debug(this, $"Remoting State change detected! Updated to {state}");
                }

                await UniTask.Delay(TimeSpan.FromMilliseconds(500), cancellationToken: destroyCancellationToken);
            }
        }

        /// <summary>
        /// Starts a new attempt chain after a drop or a failed connect. The attempt counter is not
        /// reset here, so repeated drops count against MaxRetryAttempts until a connection
        /// succeeds.
        /// </summary>
        private void AppRemoting_Disconnecting(DisconnectReason disconnectReason)
        {
            Logger.Information(this, $"Client disconnected from Holographic Remoting ({disconnectReason})");
            _isDeviceReady = false;
            // A reason of None gets an explicit Disconnect before reconnecting.
            if (disconnectReason == DisconnectReason.None)
            {
                AppRemoting.Disconnect();
            }
            
            // Cancelling first stops the old chain's pending delay and timeout wait, so only the
            // new chain goes on retrying.
            _timeoutSource.Cancel();
            _timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(default, this.destroyCancellationToken);

            AttemptRemoteConnection(_timeoutSource.Token).Forget();
        }

        /// <summary>
        /// One attempt: refuse past the limit, wait a second, count the attempt, start connecting
        /// and arm the timeout.
        /// </summary>
        private async UniTaskVoid AttemptRemoteConnection(CancellationToken token)
        {
            if (_currentConnectionAttempts >= MaxRetryAttempts)
            {
                Logger.Critical(this, $"Max retry attempts for holographic connection. Aborting!");
                
                // With the panel hidden there is no way to retry by hand, so the app exits with
                // code 5.
                if (ApplicationSettingsManager.Instance.Settings.HideDebugGUI)
                {
                    Application.Quit(5);
                }
                return;
            }

            // A cancelled token makes this delay throw, ending the attempt; the check below also
            // covers a cancel that arrives just as the delay completes.
            await UniTask.Delay(1000, cancellationToken: token);
            if (token.IsCancellationRequested) return;

            // Increment Connection attempts. 
            _currentConnectionAttempts += 1;
                
            AppRemoting.StartConnectingToPlayer(remotingConfiguration);
            RemotingConnectionTimeout(token).Forget();
        }

        /// <summary>
        /// Resets the counter to 0, so later drops get MaxRetryAttempts further tries.
        /// </summary>
        private void AppRemoting_Connected()
        {
            Logger.Information(this, "Successful holographic remote connection!");
            _isDeviceReady = true;
            _currentConnectionAttempts = 0;
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.CONNECTED_TO_HOST);
            
            onDeviceReady?.Invoke(true);
        }

        /// <summary>
        /// TimeoutWithoutException yields true when RemotingTimeout real-time seconds pass before
        /// _isDeviceReady turns true. The extra 500 ms lets a late Connected change, seen by the
        /// 500 ms poll, set the flag before the check. With the default 5 s, the verdict comes
        /// about 5.5 s after the connect call.
        /// </summary>
        private async UniTaskVoid RemotingConnectionTimeout(CancellationToken token)
        {
            var timeout = await UniTask.WaitUntil(() => _isDeviceReady, cancellationToken: token)
                                       .TimeoutWithoutException(TimeSpan.FromSeconds(RemotingTimeout), DelayType.Realtime);

            await UniTask.Delay(500, true, cancellationToken: token);
            
            // Check if timeout while waiting for response, also check Connected event was not fired late after we did deem timeout.
            if (timeout && !token.IsCancellationRequested && !_isDeviceReady)
            {
                Logger.Warning(this, "Timeout attempting connection to Remoting!");

                AppRemoting.Disconnect();
                // Retries with the current source's token, which matches this token unless a
                // disconnect has replaced the source meanwhile.
                AttemptRemoteConnection(_timeoutSource.Token).Forget();
            }
         }
        
        /// <summary>
        /// Immediate-mode panel redrawn on every GUI event; hidden by the HideDebugGUI setting or
        /// while a start is running.
        /// </summary>
        private void OnGUI()
        {
            if (ApplicationSettingsManager.Instance.Settings.HideDebugGUI || hideUI) return;
            
            var yOffset = 60;
                
            // The remoting row sits at y=60 and is shown only in players.
            if (Application.isEditor == false)
            {
                GUI.Label(new Rect(10, yOffset, 100, 30), "Remote Render:");
                RemoteRenderIP = GUI.TextField(new Rect(150, yOffset, 200, 30), RemoteRenderIP, 25);
                string buttonLabel = connected ? "Disconnect" : "Connect";
                if (GUI.Button(new Rect(500, yOffset, 100, 30), buttonLabel))
                {
                    if (connected)
                    {
                        AppRemoting.Disconnect();
                        connected = false;
                    }
                    else
                    {
                        // Connect stores the typed address into the HoloLens IP setting before
                        // starting.
                        remotingConfiguration.RemoteHostName = RemoteRenderIP;
                        ApplicationSettingsManager.Instance.Settings.PlayerSettings.HololensIpAddress = remotingConfiguration.RemoteHostName;
                        StartRemoting();
                    }
                    
                    Logger.Debug(this, buttonLabel);
                }
                
                if (GUI.Button(new Rect(620, yOffset, 100, 30), "Quit"))
                {
                    if (connected)
                    {
                        AppRemoting.Disconnect();
                        connected = false;
                    }
                    Application.Quit();
                }
            }
            yOffset = 10;
            // While a Netcode session is active, the panel shows only the stop, UI-client and
            // snapshot buttons and returns before drawing the connection fields.
            if (NetworkManager.Singleton != null &&
                (NetworkManager.Singleton.IsConnectedClient || NetworkManager.Singleton.IsServer ||
                 NetworkManager.Singleton.IsClient))
            {
                if (GUI.Button(new Rect(400, yOffset, 150, 30), "Stop Networking"))
                {
                    AbsorberNetworkManager.Instance.StopNetworking();
                }
                
                // Start UIClient is offered only when the current mode lacks the UIClient flag.
                if (!ClientModeStateManager.Instance.CurrentApplication.HasFlag(ApplicationMode.UIClient))
                    if (GUI.Button(new Rect(200, yOffset, 100, 30), "Start UIClient"))
                    {
                        StartUIClientAsync();
                    }

                
                if (Debug.isDebugBuild)
                {
                    if (GUI.Button(new Rect(570, yOffset, 100, 30), "Snapshot"))
                    {
                        TakeSnapshot();
                    }
                }  
                return;
            }
            
            
            GUI.Label(new Rect(10, yOffset, 100, 30), "Host IP:");
            HostIP = GUI.TextField(new Rect(100, yOffset, 110, 30), HostIP, 16);
            if (_transportLayer == null)
                _transportLayer = FindObjectOfType<UnityTransport>();
            // The field redisplays the current port on every draw, so text that does not parse as
            // a ushort (0 to 65535) is discarded on the next draw.
            if (ushort.TryParse(GUI.TextField(new Rect(215, yOffset, 50, 30), _netcodePort.ToString()!, 5), out var port))
            {
                _netcodePort = port;
            }

            // Detection can throw, for example when no route exists; the field then falls back to
            // loopback.
            if (HostIP == "init")
            {
                try
                {
                    HostIP = GetLocalIPAddress();
                }
                catch (Exception e)
                {
                    Logger.Error(this, $"{e}");
                    HostIP = "127.0.0.1";
                }
            }
            // Written on every GUI event so the transport matches the fields whenever a start
            // button is pressed; the server listens on the same address it connects to.
            _transportLayer.ConnectionData = new UnityTransport.ConnectionAddressData()
            {
                Address = HostIP,
                Port = _netcodePort,
                ServerListenAddress = HostIP
            };
            if (GUI.Button(new Rect(300, yOffset, 100, 30), "Start Client"))
            {
                StartClientAsync().Forget();
            }
            if (GUI.Button(new Rect(420, yOffset, 100, 30), "Start Hosting"))
            {
                StartHostAsync().Forget();
            }
            if (GUI.Button(new Rect(540, yOffset, 100, 30), "Start Server"))
            {
                StartServerAsync().Forget();                
            }
            
            if (Debug.isDebugBuild && GUI.Button(new Rect(120, 120, 200, 30), "Enter Debug Scene"))
            {
                SetupDefaultDebugBuildScene().Forget();
            }
        }

        /// <summary>
        /// Saves a memory snapshot with managed and native objects into a Snapshot folder under the
        /// cached data path, named by local time to the second.
        /// </summary>
        private void TakeSnapshot()
        {
            var path = Path.Combine(DataPath.CachedDataPath, "Snapshot");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            
            var snapshotFileName = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "-Snapshot";
            MemoryProfiler.TakeSnapshot(Path.Combine(path, snapshotFileName).AddFileExtension(Core.Extensions.FileUtility.FileExtensions.FileEndExtensions.snap), OnSnapshotFinish, CaptureFlags.ManagedObjects | CaptureFlags.NativeObjects);
        }
        
        void OnSnapshotFinish(string path, bool result)
        {
            Logger.Warning(this, $"Memory Snapshot: {path} : {result}");
        }

        /// <summary>
        /// Hides the panel, publishes HostIP as the server IP setting, waits 100 ms, starts the
        /// client and begins the Absorber scene transition. The host and server variants follow the
        /// same steps.
        /// </summary>
        async UniTaskVoid StartClientAsync()
        {
            hideUI = true;
            
            await UniTask.SwitchToMainThread();
            ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerIP = HostIP;
            
            // WAR: Load Scene needs a delay before starting network for Client. Otherwise the MainDisplay consoleView is null.
            await UniTask.Delay(TimeSpan.FromMilliseconds(100));
            
            NetworkManager.Singleton.StartClient();
            SceneTransitionManager.Instance.StartAbsorber();
            hideUI = false;
        }

        async UniTaskVoid StartHostAsync()
        {
            hideUI = true;
            await UniTask.SwitchToMainThread();
            ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerIP = HostIP;

            await UniTask.Delay(TimeSpan.FromMilliseconds(100));
            
            NetworkManager.Singleton.StartHost();
            SceneTransitionManager.Instance.StartAbsorber();
            hideUI = false;
        }

        async UniTaskVoid StartServerAsync()
        {
            hideUI = true;
            await UniTask.SwitchToMainThread();
            ApplicationSettingsManager.Instance.Settings.ServerSettings.ServerIP = HostIP;
            
            await UniTask.Delay(TimeSpan.FromMilliseconds(100));
            
            NetworkManager.Singleton.StartServer();
            SceneTransitionManager.Instance.StartAbsorber();
            hideUI = false;
        }

        /// <summary>
        /// Starts UI client initialisation without awaiting it.
        /// </summary>
        void StartUIClientAsync()
        {
            ClientModeStateManager.Instance.InitializeUIClient().Forget();
        }

        /// <summary>
        /// Connecting a UDP socket sends no data; it only makes the OS choose the local interface
        /// that routes to the given remote address, whose IPv4 address is returned as text.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = string.Empty;
            using (System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, 0))
            {
                socket.Connect("8.8.8.8", 65530);
                System.Net.IPEndPoint endPoint = socket.LocalEndPoint as System.Net.IPEndPoint;
                host = endPoint?.Address + "";
            }
            return host;
        }
        /// <summary>
        /// True from StartRemoting until a panel Disconnect or Quit; remoting drops do not clear
        /// it.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Disconnects remoting on quit only if it was started.
        /// </summary>
        public void OnApplicationQuit()
        {
            if (connected)
            {
                AppRemoting.Disconnect();
                connected = false;
            }
        }

        /// <summary>
        /// Debug shortcut that places the camera rig, starts hosting, and waits for the scene and
        /// the map with one-second pauses. It then loads the last name in the save list, if there
        /// is one.
        /// </summary>
        private async UniTaskVoid SetupDefaultDebugBuildScene()
        {
            await UniTask.NextFrame();
            
            var mainCamOrigin = Camera.main!.transform.root;
            // Moves the main camera's root to 2 m up and 1 m back, pitched 30 degrees down.
            mainCamOrigin.SetPositionAndRotation(new Vector3(x: 0, y: 2f, z: -1), Quaternion.Euler(30, 0, 0));
            
            StartHostAsync().Forget();
            await UniTask.Delay(1000);
            await UniTask.WaitUntil(() => SceneTransitionManager.Instance.IsSceneReady());
            await UniTask.Delay(1000);
            await UniTask.WaitUntil(() => ActiveMap.Current.IsMapFullyLoaded);
            await UniTask.Delay(1000);
            
            
            List<string> lastSave = SceneSaveAndLoadManager.Instance.GetSaveFileNames().ToList();
            if (lastSave is {Count: > 0})
            {
                SceneSaveAndLoadManager.Instance.LoadSceneState(lastSave[lastSave.Count-1]).Forget();
            }
        }
    }
}
