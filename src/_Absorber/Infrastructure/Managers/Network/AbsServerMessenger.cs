/*
 * Runs on the host's network object and answers status requests from an AbsServer component: room,
 * table, single-user and all-user status, plus recording start and stop. On the server only, it
 * waits for the AbsServer component on the same object, subscribes to its events and starts two
 * loops sharing one cancellation source. One loop pushes room status to open room streams when it
 * changes; the other probes the geo, file and video servers over HTTP. User data is converted
 * between the protocol's UserStatus and the netcode NetworkedUserStatus. The client status
 * manager's change event pushes the full user list to user streams, and incoming user updates are
 * sent by RPC to the matching client only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Network;
using _Absorber.Core.User;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Connection.Abstract;
using _Absorber.Infrastructure.Managers.Connection.AbsServer;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using Cysharp.Threading.Tasks;
using Launcher.Protocol;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using FixedString32Bytes = Unity.Collections.FixedString32Bytes;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Location = _Absorber.Core.Maps.Locations.Location;


namespace _Absorber.Infrastructure.Managers.Network
{

    /// <summary>
    /// Server-side bridge between the request events of AbsServer and the networked state of the
    /// session; every handler runs only after AwaitServerSetup has subscribed it.
    /// </summary>
    [AbsLog]
    public class AbsServerMessenger : AbsorberNetworkSingleton<AbsServerMessenger>
    {
        /// <summary>
        /// Set at spawn; BuildRoomStatus reports the seconds elapsed since this moment as
        /// TimeActiveSec.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Last result of each reachability probe, written by the Get*ServerStatus methods and read
        /// by BuildRoomStatus; all stay false until the first probe for that server completes.
        /// </summary>
        private bool isGeoServerActive;
        private bool isFileServerActive;
        private bool isVideoServerActive;

        /// <summary>
        /// Open streams that receive pushed updates; cancelled entries are dropped lazily when the
        /// next push is prepared.
        /// </summary>
        private readonly List<AbsRespStreamContainer<UserRoomStatusResponse>> _userRoomStreams = new();
        private readonly List<AbsRespStreamContainer<RoomStatusResponse>> _roomStreams = new();

        [NonSerialized] private AbsServer _server;
        /// <summary>
        /// Created on every spawn and cancelled on despawn, which ends the setup wait, the room
        /// status loop and the probe loop together.
        /// </summary>
        private CancellationTokenSource _cts;

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsServerMessenger>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// SubsystemRegistration runs at the start of play, so a logger created in an earlier play
        /// session is replaced by a fresh lazy one instead of being reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsServerMessenger>());
            }
        }

        /// <summary>
        /// Converts the netcode form to the protocol form: fixed-size strings become managed
        /// strings, the platform type int becomes the PlatformType enum, and Role is stored as its
        /// int flag.
        /// </summary>
        private UserStatus ToUserStatus(NetworkedUserStatus status)
        {
            return new UserStatus
            {
                Platform = new PlatformStatus
                {
                    BatteryPercentage = status.Platform.BatteryPercentage,
                    IP = status.Platform.IP.ToString(),
                    IsCharging = status.Platform.IsCharging,
                    IsRecording = status.Platform.IsRecording,
                    RSSIPercentage = status.Platform.RssiPercentage,
                    Type = (PlatformType)status.Platform.Type,
                },
                UserId = status.UserId,
                UserName = status.UserName.ToString(),
                IsMuted = status.IsMuted,
                Privileges = new UserPrivilegesFlag()
                {
                    Flag = (int)status.Role,
                    IsAdmin = status.IsAdmin
                }
            };
        }

        /// <summary>
        /// Inverse of ToUserStatus; a null Privileges object gives a non-admin user with role flag
        /// 0.
        /// </summary>
        private static NetworkedUserStatus FromUserStatus(UserStatus status)
        {
            bool IsAdmin = status.Privileges?.IsAdmin ?? false;
            RoleFlag Flag = (RoleFlag)(status.Privileges?.Flag ?? 0);

            return new NetworkedUserStatus
            {
                Platform = new NetworkedPlatformStatus
                {
                    BatteryPercentage = status.Platform.BatteryPercentage,
                    IP = status.Platform.IP,
                    IsCharging = status.Platform.IsCharging,
                    IsRecording = status.Platform.IsRecording,
                    RssiPercentage = status.Platform.RSSIPercentage,
                    Type = (int)status.Platform.Type,
                },
                UserId = status.UserId,
                UserName = status.UserName,
                IsMuted = status.IsMuted,
                Role = Flag,
                IsAdmin = IsAdmin
            };
        }



        /// <summary>
        /// Start time and token source are set on every peer, but only the server starts the setup
        /// wait and the probe loop.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            _startTime = DateTime.Now;
            _cts = new CancellationTokenSource();

            if (!IsServer)
                return;

            AwaitServerSetup(_cts.Token).Forget();
            CheckPortStatus(_cts.Token).Forget();
        }



        /// <summary>
        /// Polls GetComponent once per frame until the AbsServer component appears or the token is
        /// cancelled; handlers are attached only after that, so no request reaches this class
        /// earlier.
        /// </summary>
        private async UniTaskVoid AwaitServerSetup(CancellationToken token)
        {
            while (!token.IsCancellationRequested && _server == null)
            {
                _server = GetComponent<AbsServer>();
                await UniTask.NextFrame(token);
            }

            if (_server == null || _cts.IsCancellationRequested)
                return;


            _server.OnRoomStatusRequest += OnRoomStatusRequest;
            _server.OnTableStatusRequest += OnTableStatusRequest;
            _server.OnUserStatusRequest += OnUserStatusRequest;
            _server.OnUserRoomStatusRequest += OnUserRoomStatusRequest;
            _server.OnUserRoomStatusStreamAdded += OnUserRoomStatusStreamAdded;
            _server.OnRoomStatusStreamAdded += OnRoomStatusStreamAdded;
            _server.OnStartUserRecordingStateRequest += OnStartRecordRequest;
            _server.OnStopSetUserRecordingStateRequest += OnStopRecordRequest;
            _server.OnUserStatusReceived += OnUserStatusReceived;

            // Subscribed together with the server events so that OnNetworkDespawn can detach both
            // under the same condition.
            AbsClientStatusManager.Instance.ClientUpdated += OnClientStatusUpdated;
            // The room status loop starts only once the server is found, since it pushes to
            // streams the server registers.
            UpdateRoomStatus(_cts.Token).Forget();
        }

        /// <summary>
        /// Every 2.5 seconds rebuilds the room status and compares it with the last one pushed;
        /// only on a difference is a response built and queued to every live room stream.
        /// </summary>
        private async UniTaskVoid UpdateRoomStatus(CancellationToken token)
        {
            RoomStatus current = BuildRoomStatus();
          
            while (!token.IsCancellationRequested)
            {
                RoomStatus roomStatus = BuildRoomStatus();

                if (!current.Equals(roomStatus))
                {
                    current = roomStatus;

                    var resp = BuildRoomStatusResponse();
                    _roomStreams.RemoveAll(x => x.IsCancelled);
                    _roomStreams.ForEach(x => { x.EnqueueMessage(resp); });
                }

                // To update TimeActive every
                await UniTask.Delay(2500, cancellationToken: token);
            }
        }

        /// <summary>
        /// Unsubscribes the same handlers that AwaitServerSetup attached; the _server null check
        /// covers a despawn that happens before the component was found.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            if (IsServer && _server != null)
            {
                _server.OnRoomStatusRequest -= OnRoomStatusRequest;
                _server.OnTableStatusRequest -= OnTableStatusRequest;
                _server.OnUserStatusRequest -= OnUserStatusRequest;
                _server.OnUserRoomStatusRequest -= OnUserRoomStatusRequest;
                _server.OnStartUserRecordingStateRequest -= OnStartRecordRequest;
                _server.OnStopSetUserRecordingStateRequest -= OnStopRecordRequest;
                _server.OnUserRoomStatusStreamAdded -= OnUserRoomStatusStreamAdded;
                _server.OnRoomStatusStreamAdded -= OnRoomStatusStreamAdded;
                _server.OnUserStatusReceived -= OnUserStatusReceived;

                AbsClientStatusManager.Instance.ClientUpdated -= OnClientStatusUpdated;
            }

            // Cancelling stops both background loops; a new source is created on the next spawn.
            _cts.Cancel();
        }

        /// <summary>
        /// The change event's contents are not used: any change sends the complete user list. The
        /// loop runs backwards so RemoveAt does not shift the entries still to be visited, and each
        /// stream gets its own freshly built response.
        /// </summary>
        private void OnClientStatusUpdated(NetworkDictionaryEvent<ulong, NetworkedUserStatus> changeEvent)
        {
            for (int i = _userRoomStreams.Count - 1; i >= 0; i--)
            {
                if (_userRoomStreams[i].IsCancelled)
                {
                    _userRoomStreams.RemoveAt(i);
                    continue;
                }

                _userRoomStreams[i].EnqueueMessage(BuildUserStatusResponse());
            }
        }

        /// <summary>
        /// Completes the caller's promise synchronously with a snapshot built at call time.
        /// </summary>
        private void OnRoomStatusRequest(UniTaskCompletionSource<RoomStatus> source)
        {
            source.TrySetResult(BuildRoomStatus());
        }
        
        private void OnTableStatusRequest(UniTaskCompletionSource<TableStatus> source)
        {
            source.TrySetResult(BuildTableStatus());
        }

        /// <summary>
        /// Gathers live values on each call. The elapsed time is truncated to whole seconds, so
        /// 90.7 s since spawn gives TimeActiveSec 90. Server availability comes from the cached
        /// probe flags, not from a new request.
        /// </summary>
        private RoomStatus BuildRoomStatus()
        {
            TimeSpan duration = DateTime.Now - _startTime;
            bool internet = ApplicationSettingsManager.Instance.CurrentOnlineStatus ==
                ApplicationSettingsManager.OnlineStatus.Connected;
            
            return new RoomStatus
            {
                RoomId = ApplicationSettingsManager.Instance.RoomId,
                ConnectedUsers = (uint)NetworkManager.ConnectedClientsList.Count,
                SceneName = SceneSaveAndLoadManager.Instance.LastSaveName,
                TimeActiveSec = (ulong)duration.TotalSeconds,
                HasInternet = internet,
                HasGeoServer = isGeoServerActive,
                HasFileServer = isFileServerActive,
                HasVideoServer = isVideoServerActive,
                RoomName = ApplicationSettingsManager.Instance.RoomName,
                Privileges = new RoomPrivilegesFlag
                {
                    Flag = (int)(AbsorberNetworkManager.Instance.Privileges
                    .GetRoomFlags())
                },
            };
        }


        private TableStatus BuildTableStatus()
        {
            // The active map supplies the table's center as latitude and longitude and its size as
            // a Unity Vector2, which are copied into the protocol's own types below.
            Location Center = ActiveMap.Current.GetMapCenterLatLong();
            Vector2 Dimensions = ActiveMap.Current.GetMapDimensions();
            
            AbsVector2 MapDimensions = new AbsVector2
            {
                X = Dimensions.x,
                Y = Dimensions.y
            };
            AbsLocation MapCenter = new AbsLocation
            {
                LatitudeInDegrees = Center.Latitude,
                LongitudeInDegrees = Center.Longitude
            };
            
            
            return new TableStatus
            {
                RoomId = ApplicationSettingsManager.Instance.RoomId,
                TableCenter = MapCenter,
                TableDimensions = MapDimensions,
            };
        }

        /// <summary>
        /// Wraps a fresh room status in a success result; used both for the first message on a new
        /// stream and for pushed changes.
        /// </summary>
        private RoomStatusResponse BuildRoomStatusResponse()
        {
            return new RoomStatusResponse
            {
                Result = new GenericResponse
                {
                    Description = "Got it!",
                    Result = Result.Success
                },
                Data = BuildRoomStatus()
            };
        }

        /// <summary>
        /// The assignment stores the probe result for BuildRoomStatus and also returns it to the
        /// caller.
        /// </summary>
        private async UniTask<bool> GetGeoServerStatus(CancellationToken token)
        {
            bool serverIsActive = await IsWebPathAliveAtPort(Settings.Raw.DataPath.GeoServerPathUri, token);
            return isGeoServerActive = serverIsActive;
        }

        private async UniTask<bool> GetFileServerStatus(CancellationToken token)
        {
            bool serverIsActive = await IsWebPathAliveAtPort(Settings.Raw.DataPath.FileServerPathUri, token);
            return isFileServerActive = serverIsActive;
        }

        private async UniTask<bool> GetVideoServerStatus(CancellationToken token)
        {
            bool serverIsActive = await IsWebPathAliveAtPort(Settings.Raw.DataPath.VideoServerPathUri, token);
            return isVideoServerActive = serverIsActive;
        }

        /// <summary>
        /// Probes the three servers in parallel, each limited to 10 seconds, then waits 30 seconds,
        /// so one round takes at most about 40 seconds. TimeoutWithoutException reports a timeout
        /// instead of throwing, and a probe that times out leaves its flag at the previous value
        /// unless the request finishes later.
        /// </summary>
        private async UniTask CheckPortStatus(CancellationToken token)
        {
            TimeSpan timeout = TimeSpan.FromMilliseconds(10_000);
            TimeSpan requestFrequency = TimeSpan.FromSeconds(30);
            while (!token.IsCancellationRequested)
            {
                await UniTask.WhenAll(new List<UniTask<(bool b, bool c)>>
                {
                    GetGeoServerStatus(token).TimeoutWithoutException(timeout),
                    GetFileServerStatus(token).TimeoutWithoutException(timeout),
                    GetVideoServerStatus(token).TimeoutWithoutException(timeout)
                });

                await UniTask.Delay(requestFrequency, cancellationToken: token);
            }
        }

        /// <summary>
        /// Sends a HEAD request and reads headers only. Any status below 500 counts as alive,
        /// because the host answered: 404 or 401 gives true, 503 gives false. A null or blank URI,
        /// cancellation or any other exception gives false.
        /// </summary>
        private async UniTask<bool> IsWebPathAliveAtPort(Uri webPath, CancellationToken token)
        {
            if (webPath == null || string.IsNullOrWhiteSpace(webPath.ToString()))
            {
                return false;
            }

            try
            {

                using (var client = new System.Net.Http.HttpClient())
                using (var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Head, webPath))
                using (var response = await
                           client.SendAsync(req, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, token))
                {
                    // Rechecked after the await so that a result arriving after cancellation is
                    // reported as not alive.
                    return !token.IsCancellationRequested && response != null &&
                           ((int)response.StatusCode < 500);
                }
            }
            catch (System.Net.WebException webEx)
            {
                if (webEx != null && webEx.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    var errorResponse = webEx.Response as System.Net.HttpWebResponse;
                    if (errorResponse != null)
                    {
                        // 404 Not Found is treated as "alive" because the host responded.
                        return ((int)errorResponse.StatusCode == 404);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at trace level because the probe loop repeats this every round while a
                // server is down.
                Logger.Trace(this, $"Failed to send web request to {webPath}: {ex}.");
            }

            return false;
        }


        /// <summary>
        /// Looks up the user by protocol user id in the client status list. The empty-name check is
        /// how a missing user is detected, so a user whose name is empty is also reported as
        /// canceled rather than returned.
        /// </summary>
        private void OnUserStatusRequest((UserStatusRequest request, UniTaskCompletionSource<UserStatus> source) obj)
        {
            uint id = obj.request.UserId;
            NetworkedUserStatus status = AbsClientStatusManager.Instance
                    .UserStatus.FirstOrDefault(x => x.UserId == id);
            
            if (String.IsNullOrEmpty(status.UserName.ToString()))
            {
                obj.source.TrySetCanceled();
                return;
            }

            obj.source.TrySetResult(ToUserStatus(status));
        }


        /// <summary>
        /// Select is deferred, so ToUserStatus runs when the caller enumerates the result and
        /// reflects the list at that moment; the catch covers fetching the source collection.
        /// </summary>
        private void OnUserRoomStatusRequest
            ((GenericRequest roomStatus, UniTaskCompletionSource<IEnumerable<UserStatus>> source) obj)
        {
            try
            {
                IEnumerable<UserStatus> status = AbsClientStatusManager.Instance
                    .UserStatus.Select(ToUserStatus);

                obj.source.TrySetResult(status);
            }
            catch
            {
                obj.source.TrySetCanceled();
            }
        }

        private void OnStartRecordRequest(UniTaskCompletionSource<bool> source, uint id)
        {
            SetRecordingState(source, id, true);
        }

        private void OnStopRecordRequest(UniTaskCompletionSource<bool> source, uint id)
        {
            SetRecordingState(source, id, false);
        }



        /// <summary>
        /// Maps the protocol user id to a netcode client id and sends the recording state by RPC to
        /// that client alone. An unknown id cancels the promise. Success is reported as soon as the
        /// RPC is sent, not when the client applies it.
        /// </summary>
        private void SetRecordingState(IPromise<bool> source, uint id, bool state)
        {
            if (!AbsorberNetworkManager.Instance.ClientIdToNetId(id, out ulong netId))
            {
                source.TrySetCanceled();
                return;
            }

            ClientRpcParams @params = new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new ulong[] { netId }
                }
            };

            AbsClientStatusManager.Instance.SetClientIsRecording_ClientRpc(state, @params);

            source.TrySetResult(true);
        }

        /// <summary>
        /// A new stream first gets the current user list, then is registered for later pushes from
        /// OnClientStatusUpdated.
        /// </summary>
        private void OnUserRoomStatusStreamAdded(AbsRespStreamContainer<UserRoomStatusResponse> stream)
        {
            stream?.EnqueueMessage(BuildUserStatusResponse());
            _userRoomStreams.Add(stream);
        }

        /// <summary>
        /// Same pattern for room streams: the current room status is sent at once, and later
        /// changes come from the UpdateRoomStatus loop.
        /// </summary>
        private void OnRoomStatusStreamAdded(AbsRespStreamContainer<RoomStatusResponse> stream)
        {
            stream?.EnqueueMessage(BuildRoomStatusResponse());
            _roomStreams.Add(stream);
        }

        /// <summary>
        /// Users is a repeated field that is filled in place, so each call builds a new response
        /// with the full current list.
        /// </summary>
        private UserRoomStatusResponse BuildUserStatusResponse()
        {
            var users = AbsClientStatusManager.Instance.UserStatus.Select(ToUserStatus);
            var response = new UserRoomStatusResponse();
            response.Users.AddRange(users);
            response.Result = new GenericResponse
            {
                Description = "Got it!",
                Result = Result.Success
            };

            return response;
        }

        /// <summary>
        /// Applies a status update received from outside by converting it to the netcode form and
        /// sending it only to the client that owns the user id; an unknown id is logged and the
        /// update is dropped.
        /// </summary>
        private void OnUserStatusReceived(UserStatus msg)
        {
            NetworkedUserStatus componentMsg = FromUserStatus(msg);

            if (AbsorberNetworkManager.Instance.ClientIdToNetId(msg.UserId, out ulong netId))
            {
                SendClientUpdate(componentMsg, netId);
            }
            else
            {
                Logger.Debug(this, $"Failed to find a netCode ID for {msg.UserId}");
            }
        }

        private void SendClientUpdate(NetworkedUserStatus status, ulong netId)
        {

            // A Temp target is meant for immediate use, so it is created and passed straight to
            // the RPC on each call instead of being stored.
            BaseRpcTarget target = RpcTarget.Single(netId, RpcTargetUse.Temp);

            AbsClientStatusManager.Instance.UpdateClientStatus_ClientRpc(
                status,
                target
            );
        }


    }


}
