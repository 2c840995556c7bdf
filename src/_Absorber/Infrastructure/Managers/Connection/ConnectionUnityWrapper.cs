/*
 * Connects the app to a simulation server through two server connections that share the same
 * message and response handlers: a UDPServerConnection that carries outgoing messages and a
 * GRPCServerConnection that carries requests. Start reads the host and ports from application
 * settings and waits for the network session. It builds the connections only on the host, or on a
 * handheld device that is not the host. Incoming messages are parsed by topic and raised as either
 * system or ordinary events, and responses are parsed into GenericResponse. _clientStatus gates
 * RestartClient, which tears both connections down and rebuilds them from freshly read settings.
 */
using System;
using System.Collections;
using System.Net;
using Absorber.Protocol;
using _Absorber.Infrastructure.Managers.Connection.ServerConnection;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.Maps;
using _Absorber.Core.Managers.ServerConnection;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Core.Singleton;
using _Absorber.Settings.Templates;
using _Absorber.Core.Managers.Absorber;
using _Absorber.OsProto;
using UnityEngine;
using MessageId = Absorber.Protocol.MessageId;
using Google.Protobuf;
using static _Absorber.Core.Managers.ServerConnection.IServerConnection;
using Debug = UnityEngine.Debug;

namespace _Absorber.Infrastructure.Managers.Connection
{
    public class ConnectionUnityWrapper : AbsorberManager<ConnectionUnityWrapper>, IDisposable
    {
        public delegate void MessageRecievedEvent(AbsorberMessage absorberMessage, IMessage iMessage);
        public event MessageRecievedEvent OnSystemMessageRecieved;
        public event MessageRecievedEvent OnMessageRecieved;
        public delegate void ResponseRecievedEvent(AbsorberResponce absorberResponce, GenericResponse resp);
        public event ResponseRecievedEvent OnResponseRecieved;

        public string Host{ get; private set; }
        private string subPort;
        private string reqPort;
        private string[] topics;

        private ServerConnection.ServerConnection _udpConnection;
        private ServerConnection.ServerConnection _requestConnection;

        private ClientStatus _clientStatus;

        public bool Disposed { get; private set; }

        /// <summary>
        /// The text form of ushort.MaxValue. A message counts as a system message when its deviceId
        /// is collectorId + ":" + this value, e.g. collectorId "c1" gives "c1:65535".
        /// </summary>
        private readonly string _SYSTEMMESSAGEIDENTIFIER = ushort.MaxValue.ToString();

        private OsProtoMessageParser _osProtoParser;
        /// <summary>
        /// HandleMessage drops any message whose deviceId equals this value, before parsing. While
        /// it is unset, a message with a null deviceId also matches and is dropped.
        /// </summary>
        public string FilteredId;

        public override void Awake()
        {
            base.Awake();
            // Topics are loaded in Awake so they are ready before Start passes them to both
            // connections.
            topics = OsProtoMessageParser.GetMessageTopics();
        }

        public IEnumerator Start()
        {
            AppSettings settings = ApplicationSettingsManager.Instance.Settings;
            Host = settings.ServerSettings.SimulationIP;
            subPort = settings.ServerSettings.IMessageListenPort.ToString();
            reqPort = settings.ServerSettings.IMessageRequestPort.ToString();

            // ConnectionStatus is checked only after this wait, once the network session has
            // settled.
            yield return new AbsorberNetworkManager.WaitForConnection();

            if (AbsorberNetworkManager.Instance.ConnectionStatus != AbsorberNetworkManager.ConnectionType.Host)
            {
                // A non-host on a non-handheld device exits here and creates no connections, so
                // the null-conditional send, start and stop calls below do nothing on it.
                if (SystemInfo.deviceType != DeviceType.Handheld) yield break;
                // On handheld clients, a network disconnect stops both server connections.
                AbsorberNetworkManager.Instance.onClientDisconnectCallback.AddListener(NetworkManager_OnClientDisconnectCallback);
            }

            CreateServerConnection(Host, subPort, reqPort);
        }

        public void OnDestroy()
        {
            Dispose();
        }

        private void CreateServerConnection(string hostIP, string hostSub, string hostReq)
        {
            // Any previous pair is disposed before being replaced, so a rebuild does not leave the
            // old connections running.
            _udpConnection?.Dispose();
            _requestConnection?.Dispose();

            _udpConnection = ScriptableObject.CreateInstance<UDPServerConnection>();
            _requestConnection = ScriptableObject.CreateInstance<GRPCServerConnection>();
            
            _udpConnection.Init(hostIP, hostSub, hostReq, topics, HandleMessage, HandleResponse);
            _requestConnection.Init(hostIP, "0", hostReq, topics, HandleMessage, HandleResponse);

            OnStartClient();
        }

        private void NetworkManager_OnClientDisconnectCallback(ulong obj)
        {
            OnStopClient();
        }

        public void HandleMessage(AbsorberMessage absorberMessage)
        {
            if (absorberMessage.deviceId == FilteredId)
                return;
            
            // The "topic" metadata selects the parser. A null result means no parser produced a
            // message, and neither event fires.
            var message = OsProtoMessageParser.ParseMessage((MessageId)absorberMessage.metadata["topic"], absorberMessage.serializedMessage);
            if (message == null)
                return;

            // The system check runs after filtering and parsing, so system messages are also
            // subject to FilteredId and must parse.
            if (IsSystemMessage(absorberMessage))
            {
                OnSystemMessageRecieved?.Invoke(absorberMessage, message);
                return;
            }
            
            OnMessageRecieved?.Invoke(absorberMessage, message);
        }

        private bool IsSystemMessage(AbsorberMessage absorberMessage)
        {
            return (absorberMessage.deviceId == absorberMessage.collectorId + ":" + _SYSTEMMESSAGEIDENTIFIER);
        }

        private void HandleResponse(AbsorberResponce absorberResponce)
        {
            // The response payload is reparsed as a GenericResponse. Malformed bytes make
            // ParseFrom throw before OnResponseRecieved is raised.
            GenericResponse message = GenericResponse.Parser.ParseFrom(absorberResponce.message.ToByteArray());

            OnResponseRecieved?.Invoke(absorberResponce, message);
        }

        public void SendRequest(RequestRoutes route, UnityDeviceData device, IMessage message)
        {
            if (Disposed) return;

            // A networked client routes the request through the server RPC with only the device
            // id. The endpoint and model are used only on the direct path below.
            if (AbsorberNetworkManager.Instance.IsRunningClient)
            {
                NetworkIMessageRPC.Instance.SendRequestToServer(route, device.DeviceId, message);
                return;
            }
            
            AbsorberRequest request = new()
            {
                message = message,
                endpoint = device.IpEndpoint,
                metadata =
                {
                    ["route"] = route,
                    ["deviceId"] = device.DeviceId,
                    ["deviceModel"] = device.DeviceModel
                }
            };
            // Nothing is sent when the request connection was never created.
            _requestConnection?.SendRequest(request);
        }
        
        public void SendRequest(RequestRoutes route, IPEndPoint endpoint, IMessage message)
        {
            if (Disposed) return;
            
            // A networked client forwards the request by endpoint to the server instead of using
            // its own request connection.
            if (AbsorberNetworkManager.Instance.IsRunningClient)
            {
                NetworkIMessageRPC.Instance.SendRequestToServer(route, endpoint, message);
                return;
            }

            AbsorberRequest request = new()
            {
                message = message,
                endpoint = endpoint,
                metadata =
                {
                    ["route"] = route
                }
            };
            _requestConnection?.SendRequest(request);
        }
        
        public void SendMessageOut(MessageId topic, string deviceId, IMessage message, IPEndPoint endpoint)
        {
            if (Disposed) return;
            
            // The topic and target endpoint travel in metadata, and the payload is serialized to
            // bytes here.
            AbsorberMessage absorberMessage = new()
            {
                deviceId = deviceId,
                serializedMessage = message.ToByteArray(),
                metadata =
                {
                    ["topic"] = topic,
                    ["endpoint"] = endpoint
                }
            };
            _udpConnection?.SendMessage(absorberMessage);
        }

        /// <summary>
        /// The status goes Activating then Active synchronously around the Start calls, and ends
        /// Active even when both connections are null.
        /// </summary>
        private void OnStartClient()
        {
            _clientStatus = ClientStatus.Activating;
            _udpConnection?.Start();
            _requestConnection?.Start();
            _clientStatus = ClientStatus.Active;
        }

        private void OnStopClient()
        {
            _clientStatus = ClientStatus.Deactivating;
            _udpConnection?.Stop();
            _requestConnection?.Stop();
            _clientStatus = ClientStatus.Inactive;
        }

        public void RestartClient()
        {
            RestartClientInternal();
        }

        private void RestartClientInternal()
        {
            // A restart is accepted only from Active. After Dispose or a disconnect the status is
            // Inactive, so RestartClient does nothing until the connections are built again.
            if (_clientStatus != ClientStatus.Active) return;
            StartCoroutine(RestartClientCoroutine());
        }

        private IEnumerator RestartClientCoroutine()
        {
            // Dispose stops the client, which sets the status to Inactive, and then disposes both
            // connections.
            Dispose();
            
            // Polled every frame until both connections report disposed, so new connections are
            // not created while the old ones are still shutting down.
            yield return new WaitUntil(() => _udpConnection.Disposed && _requestConnection.Disposed);
            
            AppSettings newSettings = ApplicationSettingsManager.Instance.Settings;
            Host = newSettings.ServerSettings.SimulationIP;
            subPort = newSettings.ServerSettings.IMessageListenPort.ToString();
            reqPort = newSettings.ServerSettings.IMessageRequestPort.ToString();
            
            CreateServerConnection(Host, subPort, reqPort);
        }

        /// <summary>
        /// Runs from OnDestroy and from RestartClientCoroutine. It stops the connections before
        /// disposing them.
        /// </summary>
        public void Dispose()
        {
            OnStopClient();
            _udpConnection?.Dispose();
            _requestConnection?.Dispose();
        }
    }
}
