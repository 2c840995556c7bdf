/*
 * Removes itself on pure clients; otherwise, once the network manager exists and the scene is
 * loaded, it subscribes to system messages and sends an alive request every second. Heartbeat
 * replies are stored separately, while other messages are queued and handled in Update, where
 * simulation-state messages update the current mode and munition detonations are forwarded to the
 * messaging system. Any received message, when no wait is running, starts a 6.2 second wait that
 * shows or hides the comms-failure HUD text depending on whether a heartbeat arrives in time.
 */
using Absorber.Protocol;
using Cysharp.Threading.Tasks;
using Google.Protobuf;
using System;
using System.Collections.Concurrent;
using System.Threading;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Managers.ServerConnection;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Messages.SystemMessage;
using JetBrains.Annotations;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.SystemMessage
{
    [AbsLog("SystemMessageManager")]
    public class SystemMessageManager : AbsorberManager<SystemMessageManager>
    {
        /// <summary>
        /// Can be left empty in the inspector; Awake then searches the scene, and detonations are
        /// dropped if nothing is found.
        /// </summary>
        [SerializeField]
        private MunitionDetonationMessagingSystem munitionMessageHandler;

        SimulationStateSystemMessageHandler _stateMessageHandler;
        /// <summary>
        /// Holds the mode returned by the state handler for the latest SimulationState message.
        /// </summary>
        public SimulationState.Types.SimulationMode simulationState;

        /// <summary>
        /// Set by the receive callback when a heartbeat arrives and cleared by CallbackReceived, so
        /// a non-null value means a heartbeat answered the current wait.
        /// </summary>
        private Heartbeat _currentHeartBeatMessage;
        /// <summary>
        /// True while HandleMessage is waiting, so further messages don't start overlapping waits.
        /// </summary>
        private bool _awaitingResponse = false;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SystemMessageManager>());
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Static fields can survive between play sessions when domain reload is off; this swaps in
        /// a fresh lazy logger so the next access creates a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<SystemMessageManager>());
            }
        }

        /// <summary>
        /// Milliseconds between alive requests.
        /// </summary>
        private const int HeartbeatTime = 1000;
        /// <summary>
        /// Milliseconds a wait allows for a heartbeat before the failure text is shown.
        /// </summary>
        private const int HeartbeatTimeout = 6200;


         public override void Awake()
        {
            base.Awake();

            if (munitionMessageHandler == null)
            {
                munitionMessageHandler = FindObjectOfType<MunitionDetonationMessagingSystem>();
            }

            Init().Forget();
        }

        private async UniTaskVoid Init()
        {
            //Wait until the network manager exists and the scene has loaded
            await UniTask.WaitUntil(() => NetworkManager.Singleton != null && SceneState.IsSceneLoaded, PlayerLoopTiming.EarlyUpdate, destroyCancellationToken);

            await UniTask.NextFrame(destroyCancellationToken);
            
            if (destroyCancellationToken.IsCancellationRequested) return;
            //If we're a client not a server, we dont have the right permissions to send simulation state requests, so we escape
            if (NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer)
            {
                // Removes only this component, not its GameObject.
                Destroy(this);
                return;
            }
            ConnectionUnityWrapper.Instance.OnSystemMessageRecieved += MessageReceivedHandler;
            _stateMessageHandler = new();
            // The loop ends when this component is destroyed and the token is cancelled.
            SendCollectorHeartbeat(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private async UniTaskVoid SendCollectorHeartbeat(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested && Application.isPlaying)
            {
                try
                {
                    ConnectionUnityWrapper.Instance.SendIsAliveRequest();
                }
                catch (Exception e)
                {
                    Logger.Warning(this, $"{e}");
                }
                finally
                {
                    // The delay sits in finally, so a failed send still waits a full second before
                    // retrying instead of looping immediately.
                    await UniTask.Delay(HeartbeatTime, cancellationToken: cancellationToken);

                }


            }
        }

        /// <summary>
        /// Hands messages from the receive callback to Update, which drains the queue completely
        /// each frame in arrival order.
        /// </summary>
        readonly ConcurrentQueue<IMessage> _messageQueue = new();
        private void Update()
        {
            while (_messageQueue.TryDequeue(out var message)) DigestMessage(message);
 
        }
        private void OnDestroy()
        {
            ConnectionUnityWrapper.Instance.OnSystemMessageRecieved -= MessageReceivedHandler;

        }

        private void DigestMessage(IMessage message)
        {
            switch (message)
            {
                case SimulationState ssMessage:
                        Logger.Trace(this, "Received SimulationState Message " + message.ToString());
                        simulationState = _stateMessageHandler.MessageHandler(ssMessage); break;
                case MunitionDetonation md:
                    Logger.Debug(this, $"Received Munitions Detonation Message {md}");
                    CreateMunitionDetonation(md); break;
                default:
                    Logger.Warning(this, $"Received Unknown Simulation Message of type {message.GetType()} ({message.ToString()})"); break;
            } 
        }
        /// <summary>
        /// Heartbeats are never queued; they only satisfy the pending wait.
        /// </summary>
        private void MessageReceivedHandler(IServerConnection.AbsorberMessage device, IMessage message)
        {
            switch (message)
            {
                case Heartbeat hb:
                    _currentHeartBeatMessage = hb;
                    break;
                default:
                    _messageQueue.Enqueue(message);
                    break;
            }

            // If the triggering message is itself a heartbeat, the stored heartbeat is already
            // set, so the new wait can finish as soon as CallbackReceived first checks.
            if (!_awaitingResponse)
            {
                HandleMessage().Forget();
            }
        }

        private void CreateMunitionDetonation(MunitionDetonation message)
        {
            var absLocation = new Location
            {
                Latitude = message.FiringLocationLatitude,
                Longitude = message.FiringLocationLongitude,
                Altitude = message.FiringLocationAltitude
            };
            var munitionName = new FixedString64Bytes(message.MunitionName);
         

            // Without a handler the detonation is silently dropped.
            if (munitionMessageHandler != null)
            {
                munitionMessageHandler.SendMessage(munitionName, absLocation.ToNetworkLocation());
            }
        }

        private async UniTaskVoid HandleMessage()
        {
            _awaitingResponse = true;

            UniTask<bool> delay = Delay();

            UniTask<bool> callbackReceived = CallbackReceived();

            // WhenAny returns the winner's index plus both results; the middle item is the delay's
            // result, true only if the timer finished first and default false otherwise. The
            // losing task is not cancelled and keeps running.
            var (_, delayResult, _) = await UniTask.WhenAny(delay, callbackReceived);

            // Shows the comms-failure text when the timer won and hides it when a heartbeat
            // arrived first.
            AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.ToggleEvent(EventUIType.CommsFailureHudText, delayResult);
            _awaitingResponse = false;
        }

        private async UniTask<bool> Delay()
        {
            //Comms must complete within 6.2 seconds
            await UniTask.Delay(HeartbeatTimeout);

            // Returning true makes a timer win read as a failure in HandleMessage.
            return true;
        }

        private async UniTask<bool> CallbackReceived()
        {
            // Polls until a heartbeat is stored, then clears it so the next wait needs a fresh
            // one.
            await UniTask.WaitUntil(() => _currentHeartBeatMessage != null);
            _currentHeartBeatMessage = null;
            return true;
        }
    }
}
