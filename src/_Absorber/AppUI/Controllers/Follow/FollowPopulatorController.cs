/*
 * Keeps a row of follow buttons, one per remote networked user, in step with the UserFollowManager
 * singleton. Bind starts an async wait for the manager to be initialized. Only then are the map
 * click, view and user add/remove/update events subscribed and the existing users added. Each
 * button's toggle manipulator and tooltip are stored per client id in _toggles, and later adds,
 * removes, updates and toggle resets go through that map. Choosing a button turns the others off
 * and asks the manager to follow that user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.App.Follow;
using _Absorber.Core.Singleton;
using _Absorber.Core.User;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Components.Button.Manipulators;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;
using ZLogger;
using _Absorber.Infrastructure.Maps.ActiveMap;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Controllers.Follow
{
    [AbsLog("")]
    [UsedImplicitly]
    public class FollowPopulatorController : IUlinkController
    {
        /// <summary>
        /// Maps each client id to that user's toggle and tooltip; the button itself is reached
        /// through the manipulator's target.
        /// </summary>
        private readonly Dictionary<ulong, FollowItemData> _toggles = new Dictionary<ulong, FollowItemData>();

        readonly record struct FollowItemData
        (
            ToggleManipulator Manipulator,
            LocalizedTooltip Tooltip
        );
        
        private VisualElement _root;
        private CancellationTokenSource _bindCts;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FollowPopulatorController>());

        public bool RuntimeOnly => false;
        
        #region Unity Lifecycle
        
        public void OnSerialize(VisualElement element)
        {
            _root = element;
        }

        public void Bind()
        {
            // Cancelling the previous token ends any wait still pending from an earlier Bind, so
            // two waits cannot both subscribe the handlers.
            _bindCts?.Cancel();
            _bindCts?.Dispose();
            _bindCts = new CancellationTokenSource();
            InitializeAsync().Forget();
        }
        
        public void Unbind()
        {
            _bindCts?.Cancel();
            _bindCts?.Dispose();
            _bindCts = null;
            // Null Check For Quit While Bound
            if (!ActiveMap.IsInvalid)
            {
                ActiveMap.EventReceiver.PointerClickEvent -= MapClicked;
            }
            // When the manager was never built there is nothing to unsubscribe from, so the method
            // ends here.
            if (!UserFollowManager.IsBuilt)
            {
                return;
            }

            UserFollowManager.Instance.ViewChanged -= OnViewChanged;
            UserFollowManager.Instance.UserAdded -= OnUserAdded;
            UserFollowManager.Instance.UserRemoved -= OnUserRemoved;
            UserFollowManager.Instance.UserUpdated -= OnUserUpdated;
        }
        
        /// <summary>
        /// Runs at subsystem registration when play starts; if a logger was created earlier, the
        /// lazy is replaced so the next Logger access creates a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated)
            {
                return;
            }
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FollowPopulatorController>());
        }

        #endregion

        private async UniTaskVoid InitializeAsync()
        {
            // The token is read before awaiting because Unbind sets _bindCts to null.
            var token = _bindCts.Token;
            // SuppressCancellationThrow turns cancellation into a true result instead of an
            // exception.
            var isCanceled = await UniTask.WaitUntil(() =>
                MonoBehaviourSingleton<UserFollowManager>.Instance != null &&
                MonoBehaviourSingleton<UserFollowManager>.Instance.IsInitialized,
                cancellationToken: token).SuppressCancellationThrow();
            if (isCanceled || token.IsCancellationRequested)
            {
                return;
            }

            ActiveMap.EventReceiver.PointerClickEvent += MapClicked;
            UserFollowManager.Instance.ViewChanged += OnViewChanged;
            UserFollowManager.Instance.UserAdded += OnUserAdded;
            UserFollowManager.Instance.UserRemoved += OnUserRemoved;
            UserFollowManager.Instance.UserUpdated += OnUserUpdated;
            PopulateClients();
        }

        private void PopulateClients()
        {
            foreach (var (client, status) in MonoBehaviourSingleton<UserFollowManager>.Instance.UsersStatus)
            {
                // The local user is skipped, so there is never a button for following oneself.
                if (client == NetworkManager.Singleton.LocalClientId)
                {
                    continue;
                }
                AddUser(client, status);
            }
        }

        private void OnViewChanged(NetworkedUserStatus? userStatus, RenderTexture view)
        {
            // Only a change to a null user status clears the toggles; a non-null status leaves
            // them as they are.
            if (userStatus is not null)
            {
                return;
            }

            TurnoffToggles();
        }

        private void OnUserUpdated(ulong client, NetworkedUserStatus status)
        {
            UpdateClient(client, status);
        }
        
        private void OnUserAdded(ulong client, NetworkedUserStatus status)
        {
            AddUser(client, status);
        }

        private void OnUserRemoved(ulong client)
        {
            RemoveUser(client);
        }
        
        private void AddUser(ulong client, NetworkedUserStatus clientStatus)
        {
            // A duplicate client id is logged and ignored, keeping one button per user.
            if (_toggles.ContainsKey(client))
            {
                Logger.ZLogWarning($"User {client} already exists");
                return;
            }

            var tooltip = new LocalizedTooltip();
            var button = new LocalizedButton()
                .AddClass(Style_Label.Plain, Style_FollowButton.UserFollowButtonRoot)
                .Background(clientStatus.Color)
                .AddChild(tooltip);
            var manipulator = button.WithToggleManipulator(false);
            // The label argument is the text after the last dot of the user's IP string.
            button.LocalizedText = Locale_Buttons.FollowLabel.WithArguments(clientStatus.Platform.IP.ToString().Split('.').Last());
            manipulator.ToggleRequested += newValue => OnClientSelected(client, newValue);
            tooltip.LocalizedText = Locale_TooltipText.UserFollowName.WithArguments(clientStatus.UserName.ToString());
            _toggles.Add(client, new FollowItemData(manipulator, tooltip));
            _root?.Add(button);
        }

        private void RemoveUser(ulong client)
        {
            if (UserFollowManager.Instance.CurrentFollowTarget == client)
            {
                // If the removed user is being followed, following is switched off first.
                UserFollowManager.Instance.SetFollowState(client, false);
            }
            if (_toggles.TryGetValue(client, out var toggle))
            {
                // The button is detached from the row and the manipulator's target is cleared; the
                // later dictionary Remove is a no-op if the id was unknown.
                _root?.Remove(toggle.Manipulator.target);
                toggle.Manipulator.target = null;
            }
            
            _toggles.Remove(client);
        }

        private void UpdateClient(ulong client, NetworkedUserStatus clientStatus)
        {
            if (!_toggles.TryGetValue(client, out var toggle))
            {
                return;
            }

            // The user name is the first argument of the tooltip's localized string, so it is
            // overwritten in place and the text re-rendered.
            toggle.Tooltip.LocalizedText.Arguments[0] = clientStatus.UserName.ToString();
            toggle.Tooltip.LocalizedText.RefreshString();
        }

        private void MapClicked(UnityEngine.EventSystems.PointerEventData data)
        {
            // Map clicks matter only while someone is followed; then every toggle is cleared and
            // following stops.
            if (UserFollowManager.Instance.CurrentFollowTarget is null)
            {
                return;
            }
            StopFollow();
        }

        private void OnClientSelected(ulong client, bool isSelected)
        {
            // The chosen client's toggle is skipped so its own new value stands, while all others
            // are set off.
            TurnoffToggles(client);
            UserFollowManager.Instance.SetFollowState(client, isSelected);
        }

        private void TurnoffToggles(ulong? client = null)
        {
            foreach (var (key, toggle) in _toggles)
            {
                if (client != null && key == client.Value)
                {
                    continue;
                }
                toggle.Manipulator.SetValueWithoutNotify(false);
            }
        }

        /// <summary>
        /// With no client given, all toggles are cleared and the manager stops following; with a
        /// client, only the other toggles are cleared.
        /// </summary>
        private void StopFollow(ulong? currentClient = null)
        {
            TurnoffToggles(currentClient);
            if (currentClient is null)
            {
                UserFollowManager.Instance.StopFollow();
            }
        }

        private static ILogger Logger => _loggerLazy.Value;
    }
}
