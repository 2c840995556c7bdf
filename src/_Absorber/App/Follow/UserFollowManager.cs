/*
 * Tracks networked users and lets one user at a time be followed through that user's camera. Start
 * waits until the network manager and the client status manager have spawned, subscribes to client
 * updates and seeds the status table. It then marks itself initialized. Each user's view handler
 * registers under its client id. Following a user turns on that handler's camera, renders it into
 * a freshly created RenderTexture and announces the change. The announcement goes out through
 * ViewChanged and a FollowCamera signal. Stopping or switching turns the previous camera off and
 * frees the old texture through the property setter.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Core.User;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.App.Follow
{
    [AbsLog("")]
    public partial class UserFollowManager : AbsorberManager<UserFollowManager>
    {
        /// <summary>
        /// On stop it is raised with null status and null texture.
        /// </summary>
        public event Action<NetworkedUserStatus?, RenderTexture> ViewChanged;
        public event Action<ulong, NetworkedUserStatus> UserAdded;
        public event Action<ulong, NetworkedUserStatus> UserUpdated;
        public event Action<ulong> UserRemoved;

        /// <summary>
        /// Client id to latest status; filled from the status manager once startup finishes.
        /// </summary>
        [field:NonSerialized] public Dictionary<ulong, NetworkedUserStatus> UsersStatus { get; } = new();
        public ulong? CurrentFollowTarget { get; private set; }
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Client id to view handler, filled by UserViewHandler when it starts.
        /// </summary>
        [NonSerialized] private readonly Dictionary<ulong, UserViewHandler> _usersHandlers = new();

        private RenderTexture _currentRenderTexture;

        private RenderTexture CurrentRenderTexture
        {
            get => _currentRenderTexture;
            // Replacing the texture, including with null, releases and destroys the previous one,
            // so each follow change frees the old GPU texture.
            set
            {
                if (_currentRenderTexture != null)
                {
                    _currentRenderTexture.Release();
                    Destroy(_currentRenderTexture);
                }
                _currentRenderTexture = value;
            }
        }

        private void Start() => StartAsync().Forget();

        private void OnDestroy()
        {
            // Unsubscribes from the handler added in StartAsync. The current texture is freed
            // directly because no further follow change will replace it.
            AbsClientStatusManager.Instance.ClientUpdated -= OnClientUpdated;
            if (_currentRenderTexture != null)
            {
                _currentRenderTexture.Release();
                Destroy(_currentRenderTexture);
            }
        }

        public void Register(ulong clientId, UserViewHandler handler)
        {
            // A second registration for the same id keeps the first handler.
            _usersHandlers.TryAdd(clientId, handler);
        }
        public void Deregister(ulong clientId)
        {
            // If the departing user is being followed, following is switched off first, freeing
            // its texture and announcing the stop. Only then is the handler removed.
            if (CurrentFollowTarget == clientId)
            {
                SetState(clientId, UsersStatus[clientId], _usersHandlers[clientId], false);
            }
            _usersHandlers.Remove(clientId);
        }

        public void SetFollowState(ulong clientId, bool follow)
        {
            // Ids with no registered handler are ignored.
            if (!_usersHandlers.TryGetValue(clientId, out var handler))
            {
                return;
            }
            SetState(clientId, UsersStatus[clientId], handler, follow);
        }

        public void StopFollow()
        {
            // Turns off every handler's camera, not only the current target's, before clearing the
            // target and freeing the texture.
            foreach (var usersHandler in _usersHandlers.Values)
            {
                usersHandler?.SetToggleState(false, null);
            }

            CurrentFollowTarget = null;
            CurrentRenderTexture = null;
            AnnounceStopFollow();
        }

        public Camera GetUserCamera(ulong clientId)
        {
            // Matches on the status's UserId, then uses that entry's key to find the handler.
            // Returns null when no status matches.
            foreach (var u in UsersStatus)
            {
                if (u.Value.UserId == clientId)
                {
                    return _usersHandlers[u.Key].Camera;
                }
            }
            return null;
        }

        #region Private methods

        private async UniTask StartAsync()
        {
            // Both waits end early if the object is destroyed.
            await UniTask.WaitUntil(() => AbsorberNetworkManager.Instance.IsSpawned,
                cancellationToken: destroyCancellationToken);
            await UniTask.WaitUntil(() => AbsClientStatusManager.Initialized && AbsClientStatusManager.Instance.IsSpawned,
                cancellationToken: destroyCancellationToken);

            // Subscribes before copying the existing clients.
            AbsClientStatusManager.Instance.ClientUpdated += OnClientUpdated;
            foreach (var (clientId, status) in AbsClientStatusManager.Instance.ClientsStatus)
            {
                AddUser(clientId, status);
            }

            // Set only after every client already known to the status manager has been added.
            IsInitialized = true;
        }

        private void AddUser(ulong client, NetworkedUserStatus status)
        {
            // UserAdded fires even when the id was already present; in that case the stored status
            // is kept.
            UsersStatus.TryAdd(client, status);
            UserAdded?.Invoke(client, status);
        }

        private void RemoveUser(ulong client)
        {
            UsersStatus.Remove(client);
            UserRemoved?.Invoke(client);
        }

        private void UpdateClient(ulong client, NetworkedUserStatus status)
        {
            // Updates for clients not yet added are dropped without raising UserUpdated.
            if (!UsersStatus.ContainsKey(client))
            {
                return;
            }

            UsersStatus[client] = status;
            UserUpdated?.Invoke(client, status);
        }

        private void SetState(ulong clientId, NetworkedUserStatus clientStatus, UserViewHandler handler, bool isFollowing)
        {
            // The previous target's camera is switched off first, so at most one handler renders
            // at a time.
            if (CurrentFollowTarget != null)
            {
                _usersHandlers[CurrentFollowTarget.Value].SetToggleState(false, null);
            }
            CurrentFollowTarget = isFollowing ? clientId : null;
            // Following creates a new fixed-size 1440 by 936 texture; not following sets null.
            // Either way the setter frees the old texture.
            CurrentRenderTexture = isFollowing ? new RenderTexture(1440, 936, 1) : null;
            handler.SetToggleState(isFollowing, CurrentRenderTexture);

            if (isFollowing)
            {
                AnnounceStartFollow(clientStatus, handler.Camera);
            }
            else
            {
                AnnounceStopFollow();
            }
        }

        private void AnnounceStartFollow(NetworkedUserStatus clientStatus, Camera handlerCamera)
        {
            ViewChanged?.Invoke(clientStatus, CurrentRenderTexture);
            // Followers receive the followed user's camera; AnnounceStopFollow sends Camera.main
            // instead.
            Signal.Send(StreamId.CommandStream.FollowCamera, handlerCamera, "");
        }

        private void AnnounceStopFollow()
        {
            ViewChanged?.Invoke(null, null);
            Signal.Send(StreamId.CommandStream.FollowCamera, Camera.main, "");
        }

        #endregion
        #region Logger Members

        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Built on first use, so no logger is created unless Logger is read.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<UserFollowManager>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // should only read the current state here not try to start creating anything
            if (_loggerLazy.IsValueCreated)
            {
                // Runs at subsystem registration, before scene load. It replaces a lazy that
                // already built a logger, so the next use creates a fresh one instead of keeping
                // one from an earlier run.
                _loggerLazy =  new(() => ZLog.GetLogger<UserFollowManager>());
            }
        }

        #endregion
    }
}
