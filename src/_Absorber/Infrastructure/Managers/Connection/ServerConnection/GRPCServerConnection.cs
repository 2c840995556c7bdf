/*
 * Sends queued requests to a server over gRPC-Web and hands each result back through the response
 * callback. RequestWork runs a background loop that takes requests from the base class's bounded
 * queue and starts SendRequestAsync for each one without awaiting it, so several calls can be in
 * flight at once. SendRequestAsync finds or builds a ChannelCollection for the request's endpoint,
 * then picks the service client and call from the route stored in the request metadata. Channels
 * are kept until Dispose, which stops the base workers first and then shuts every channel down.
 * Incoming and outgoing message work does nothing here.
 */
using Absorber.Protocol;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using _Absorber.Core.Managers.ServerConnection;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Connection.ServerConnection
{
    [AbsLog]
    public class GRPCServerConnection : ServerConnection
    {
        /// <summary>
        /// Channel sets keyed by endpoint. They are read and written only in the part of
        /// SendRequestAsync before its first await, which runs on the request loop thread, so these
        /// accesses never overlap. Two endpoints with the same address but different ports get
        /// separate sets, although both sets connect to the same fixed ports.
        /// </summary>
        private Dictionary<System.Net.IPEndPoint, ChannelCollection> _clientDict = new Dictionary<System.Net.IPEndPoint, ChannelCollection>();
        /// <summary>
        /// Every channel set ever built, kept so Dispose can shut all of them down.
        /// </summary>
        private List<ChannelCollection> _channelList = new List<ChannelCollection>();

        /// <summary>
        /// Holds three gRPC-Web channels to one host, on fixed ports 81, 82 and 83, with each
        /// service client created on first use. The drone, Velvono and identity clients share the
        /// port 81 channel, the camera client uses port 82 and the simulation client uses port 83.
        /// </summary>
        class ChannelCollection
        {
            private GrpcChannel _channel;
            private GrpcChannel _camChannel;
            private GrpcChannel _simulationChannel;
            private DroneService.DroneServiceClient _droneClient;
            private VelvonoService.VelvonoServiceClient _velvonoClient;
            private IdentityService.IdentityServiceClient _idClient;
            private SimulationService.SimulationServiceClient _simClient;
            private CameraService.CameraServiceClient _camClient;

            public ChannelCollection(string ip, string port) {
                UriBuilder uriBuilder = new UriBuilder("http", ip, 81);
                _channel = GrpcChannel.ForAddress(uriBuilder.Uri, new GrpcChannelOptions()
                {
                    HttpHandler = new GrpcWebHandler(new System.Net.Http.HttpClientHandler()),
                    Credentials = Grpc.Core.ChannelCredentials.Insecure
                });
                // The same builder is reused, so only the port differs between the three URIs.
                uriBuilder.Port = 82;
                _camChannel = GrpcChannel.ForAddress(uriBuilder.Uri, new GrpcChannelOptions()
                {
                    HttpHandler = new GrpcWebHandler(new System.Net.Http.HttpClientHandler()),
                    Credentials = Grpc.Core.ChannelCredentials.Insecure
                }); 
                uriBuilder.Port = 83;
                _simulationChannel = GrpcChannel.ForAddress(uriBuilder.Uri, new GrpcChannelOptions()
                {
                    HttpHandler = new GrpcWebHandler(new System.Net.Http.HttpClientHandler()),
                    Credentials = Grpc.Core.ChannelCredentials.Insecure
                });  
            }

            /// <summary>
            /// Blocks until each channel has shut down, one after another, so Dispose blocks until
            /// all of them have finished.
            /// </summary>
            public void ShutDown()
            {
                _camChannel.ShutdownAsync().Wait();
                _simulationChannel.ShutdownAsync().Wait();
                _channel.ShutdownAsync().Wait();
            }

            /// <summary>
            /// ??= creates the client on first read and returns that same instance afterwards.
            /// These reads happen before any await in SendRequestAsync, so two threads never run
            /// them at the same time.
            /// </summary>
            public DroneService.DroneServiceClient DroneClient => _droneClient ??= new DroneService.DroneServiceClient(_channel);
            public VelvonoService.VelvonoServiceClient VelvonoClient => _velvonoClient ??= new VelvonoService.VelvonoServiceClient(_channel);
            public IdentityService.IdentityServiceClient IdClient => _idClient ??= new IdentityService.IdentityServiceClient(_channel);
            public SimulationService.SimulationServiceClient SimClient => _simClient ??= new SimulationService.SimulationServiceClient(_simulationChannel);
            public CameraService.CameraServiceClient CamClient => _camClient ??= new CameraService.CameraServiceClient(_camChannel);
        }

        /// <summary>
        /// base.Dispose runs Stop, which ends the request loop before the channels are closed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _channelList.ForEach(x =>
            {
                x.ShutDown();
            });
        }

        protected override async Task MessageInWork()
        {
            await Task.CompletedTask;
        }

        protected override async Task MessageOutWork(IServerConnection.AbsorberMessage msg, CancellationToken token)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// StartNew runs the blocking loop on a pool thread, and the returned task completes only
        /// when the loop exits. Stop waits on that task.
        /// </summary>
        protected override Task RequestWork() => Task.Factory.StartNew(() =>
        {
            while (!_clientCancelled)
            {
                try
                {
                    // Blocks until a request arrives. Cancelling tokenSource in Stop makes this
                    // call throw OperationCanceledException, which ends the loop.
                    if (_requestQueue.TryTake(out var request, Timeout.Infinite, tokenSource.Token))
                    {
                        // Not awaited, so the next request can be taken while this one is in
                        // flight. Any exception from SendRequestAsync, including a failed route
                        // cast or a failed call, faults the returned task and reaches the
                        // continuation rather than this try block.
                        SendRequestAsync(request, tokenSource.Token).ContinueWith(t =>
                        {
                            // Runs only when the send faulted or was cancelled. A cancelled task
                            // has no Exception, so the description falls back to "Cancelled". In
                            // either case the caller gets a Nack that carries the request's
                            // metadata, so it can match the reply to its request.
                            Logger.ZLogError($"{t.Exception}");
                            responceCallback(new IServerConnection.AbsorberResponce
                            {
                                message = new GenericResponse { Description = t.Exception?.GetBaseException().Message ?? "Cancelled", Result = global::Absorber.Protocol.Result.Nack },
                                metadata = request.metadata
                            });
                        }, TaskContinuationOptions.NotOnRanToCompletion);
                    }
                }
                catch (OperationCanceledException)
                {
                    break; // Cancelacion limpia
                }
                catch (InvalidOperationException)
                {
                    break; // Cola cerrada (CompleteAdding + vacia)
                }
                catch (Exception ex)
                {
                    // Any other error is logged, and the loop goes on taking requests.
                    Logger.ZLogError($"{ex}");
                }
            }
        });

        /// <summary>
        /// Resolves the clients for the endpoint, makes the call chosen by the route, and passes
        /// the reply to responceCallback together with the request's metadata. Every step up to the
        /// first await runs synchronously on the request loop thread.
        /// </summary>
        private async Task SendRequestAsync(IServerConnection.AbsorberRequest req, CancellationToken token)
        {
            var resp = new IServerConnection.AbsorberResponce { metadata = req.metadata };
            var ep = req.endpoint;
            // The first request to an endpoint creates its channels, and later requests reuse
            // them.
            if (!_clientDict.ContainsKey(ep)) BuildClient(ep);

            var clients = _clientDict[ep];

            // The "route" metadata entry is cast to RequestRoutes, and the request message is
            // converted to the matching type with as. If the cast throws, the task faults and the
            // caller receives a Nack.
            switch((RequestRoutes)req.metadata["route"])
            {
                case RequestRoutes.Takeoff:
                    {
                        resp.message = await clients.DroneClient.TakeoffAsync(req.message as TakeoffRequest,cancellationToken:token);
                        break;
                    }
                case RequestRoutes.Land:
                    {
                        resp.message = await clients.DroneClient.LandAsync(req.message as LandRequest,cancellationToken:token);
                        break;
                    }
                case RequestRoutes.Hold:
                    {
                        resp.message = await clients.DroneClient.HoldAsync(req.message as HoldRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.Rtl:
                    {
                        resp.message = await clients.DroneClient.RtlAsync(req.message as RtlRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.GoToLocation:
                    {
                        resp.message = await clients.DroneClient.GoToLocationAsync(req.message as GoToLocationRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.GimbalRotation:
                    {
                        resp.message = await clients.DroneClient.GimbalRotationAsync(req.message as GimbalRotationRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.SetGimbalRoi:
                    {
                        resp.message = await clients.DroneClient.SetGimbalROIAsync(req.message as SetGimbalROIRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.TrackActivation:
                    {
                        resp.message = await clients.VelvonoClient.TrackActivationAsync(req.message as TrackActivationRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.EngageActivation:
                    {
                        resp.message = await clients.VelvonoClient.EngageActivationAsync(req.message as EngageActivationRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.PlayScenario:
                    {
                        resp.message = await clients.SimClient.PlayScenarioAsync(req.message as PlayScenarioRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.PauseScenario:
                    {
                        resp.message = await clients.SimClient.PauseScenarioAsync(req.message as PauseScenarioRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.StopScenario:
                    {
                        resp.message = await clients.SimClient.StopScenarioAsync(req.message as StopScenarioRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.RestartScenario:
                    {
                        resp.message = await clients.SimClient.RestartScenarioAsync(req.message as RestartScenarioRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.SpawnObject:
                    {
                        resp.message = await clients.SimClient.SpawnObjectAsync(req.message as SpawnObjectRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.MoveObject:
                    {
                        resp.message = await clients.SimClient.MoveObjectAsync(req.message as MoveObjectRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.DespawnObject:
                    {
                        resp.message = await clients.SimClient.DespawnObjectAsync(req.message as DespawnObjectRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.PtzControl:
                    {
                        resp.message = await clients.CamClient.ControlPTZAsync(req.message as PtzControlRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.PlayVideo:
                    {
                        resp.message = await clients.CamClient.PlayVideoAsync(req.message as PlayVideoRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.StopVideo:
                    {
                        resp.message = await clients.CamClient.StopVideoAsync(req.message as StopVideoRequest, cancellationToken: token);
                        break;
                    }
                // IsAlive goes through the simulation client on port 83.
                case RequestRoutes.IsAlive:
                    {
                        resp.message = await clients.SimClient.IsAliveAsync(req.message as IsAliveRequest, cancellationToken: token);
                        break;
                    }
                case RequestRoutes.ArtilleryStrike:
                    {
                        resp.message = await clients.SimClient.ArtilleryStrikeAsync(req.message as ArtilleryStrikeRequest, cancellationToken: token);
                        break;
                    }
                // An unknown route makes no call, but the callback still runs with message left
                // null.
                default:
                    break;
            }
            responceCallback(resp);
        }

        /// <summary>
        /// Only the endpoint's address is used to build the channels. The new set is registered in
        /// the list, for shutdown, and in the dictionary, for lookup.
        /// </summary>
        private void BuildClient(System.Net.IPEndPoint endpoint)
        {
            var chan = new ChannelCollection($"{endpoint.Address}", _reqPort);
            _channelList.Add(chan);
            _clientDict[endpoint] = chan;
        }

        /// <summary>
        /// The logger is created on first use instead of when the type loads.
        /// </summary>
        static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
    new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => global::_Absorber.Core.Extensions.Logging.ZLog.GetLogger<GRPCServerConnection>());

        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Before the first scene loads, replaces a logger that was already created, so one built
        /// in an earlier play session is not reused when static fields survive between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => _Absorber.Core.Extensions.Logging.ZLog.GetLogger<GRPCServerConnection>());
            }
        }
    }
}
