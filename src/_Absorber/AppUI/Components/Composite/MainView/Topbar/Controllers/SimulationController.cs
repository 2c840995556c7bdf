/*
 * Drives the simulation popup from an IconButton. Bind keeps the button disabled. In play mode, if
 * the simulation module flag is set, it listens for network simulation state to enable the button
 * and hooks clicks. It also starts an async wait for the SimulationNetworkManager to spawn before
 * following its play-mode changes. A click opens a SimulationMenu whose play/pause, stop and
 * refresh buttons send scenario requests through ConnectionUnityWrapper and update the manager's
 * play mode. The popup closes on focus loss, and Unbind undoes the subscriptions and disposes the
 * popup.
 */
using System;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Components.Popup.SimulationMenu;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Events;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.Network.Menus.Simulation;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Components.Composite.MainView.Topbar.Controllers
{
    [AbsLog]
    public class SimulationController : IUlinkController
    {
        #region Logging
        /// <summary>
        /// Resets the cached logger at subsystem registration, only if one was already created, so
        /// the next access builds a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(!_loggerLazy.IsValueCreated)
                return;
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SimulationController>());
        }
        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SimulationController>());
        static ILogger Logger => _loggerLazy.Value;
        #endregion

        PopupContainer _popupContainer;
        IconButton _simulationButton;
        
        PopupHandle<SimulationMenu> _menuHandle;
        SimulationMenu _menu;
        FocusProperty _handleFocusProperty;
        
        bool? _hasSimulationAccess;
        /// <summary>
        /// The flag is read once and cached. Bind and Unbind therefore see the same answer and
        /// subscribe and unsubscribe symmetrically, even if the module flags change later.
        /// </summary>
        bool HasSimulationAccess => _hasSimulationAccess ??= ApplicationSettingsManager.Instance.GetModuleFlags().HasFlag(ModuleFlags.SimulationModule);
        CancellationTokenSource _initializeSource;
        
        public bool RuntimeOnly { get; }  
        public void OnSerialize(VisualElement element)
        {
            if (element is IconButton iconButton)
            {
                _simulationButton = iconButton;
                return;
            }

             Logger.ZLogError($"Attempted to attach controller to a mismatched element - please make sure it is attached to an IconButton");
        }
        
       
        public void Bind()
        {
            if(_simulationButton is null)
                return;

            _popupContainer = PopupContainer.GetParentPopupContainer(_simulationButton);
            if(_popupContainer is null)
                return;
            
            // The button starts disabled. Only a NetworkSimulationState event carrying true
            // enables it.
            _simulationButton.SetEnabled(false);
            
            // editor playthrough - no availability 
            if(!Application.isPlaying)
                return;

            if (HasSimulationAccess)
            {
                AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.NetworkSimulationState, OnSimulationStateChanged);
                _simulationButton.clicked += OnButtonClicked;
            }
            
            // Cancels any earlier wait, so a repeated Bind leaves a single pending initialization.
            _initializeSource?.Cancel();
            _initializeSource = new();
            InitializeStateAsync(_initializeSource.Token).Forget();
        }

        public void Unbind()
        {
            _initializeSource?.Cancel();
            _initializeSource = null;

            if (_simulationButton is null)
                return;
            
            // Mirrors Bind's early return outside play mode, where nothing was subscribed.
            if(!Application.isPlaying)
                return;
            
            if (HasSimulationAccess)
            {
                AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.NetworkSimulationState, OnSimulationStateChanged);
                _simulationButton.clicked -= OnButtonClicked;
            }
            
            if (_handleFocusProperty is not null)
            {
                _handleFocusProperty.FocusChanged -= OnHandleFocusChanged;
                _handleFocusProperty = null;
            }

            _menuHandle?.Dispose();
            _menuHandle = null;
            _popupContainer = null;
            
            _simulationButton?.SetEnabled(false);
        }

        async UniTaskVoid InitializeStateAsync(CancellationToken token)
        {
            // UniTask.WaitUntil re-checks the condition each frame until the manager exists and
            // reports IsSpawned.
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<SimulationNetworkManager>.Instance != null && AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsSpawned, cancellationToken: token);
            // If cancellation was requested by the time the wait ends, the button stays disabled
            // and PlayModeChanged is never subscribed.
            if (token.IsCancellationRequested)
            {
                _simulationButton?.SetEnabled(false);
                return;
            }

            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.PlayModeChanged += OnPlaymodeChanged;
        }

        void OnPlaymodeChanged(bool isPlaying)
        {
            // Updates the menu only once one has been built. Before the first click, _menu is
            // null.
            _menu?.SetPlayStatus(isPlaying);
        }
        void OnSimulationStateChanged(AbsorberUIEventData eventData)
        { 
            // Data is an object. Only a boxed bool true enables the button, and any other value,
            // including null, disables it.
            _simulationButton?.SetEnabled(eventData.Data is true);
        }

        void OnButtonClicked()
        {
            // A click while the menu is open is ignored. The popup closes through focus loss
            // instead.
            if (_menuHandle is not null)
                return;

            if (_popupContainer is null)
                return;

            _menu = new();
            // Seeds the new menu with the manager's current state, so play/pause shows correctly
            // from the start.
            _menu.SetPlayStatus(AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying);
            _menu.OnPlayPauseClicked += OnMenuPlayPauseClicked;
            _menu.OnStopClicked += OnStopClicked;
            _menu.OnRefreshClicked += OnResetClicked;
            
            _menuHandle = _popupContainer.CreateHandle(_menu);
            if(_menuHandle is null)
                return;
            
            _menuHandle.OnClosed += (handle, _) =>
            {
                if (ReferenceEquals(_menuHandle, handle))
                    _menuHandle = null;
            };
            
            _handleFocusProperty = new FocusProperty(true, _menu);
            _menuHandle.OpenPopup(_simulationButton?.worldBound ?? default, true);

            _handleFocusProperty.FocusChanged += OnHandleFocusChanged;
        }
        /// <summary>
        /// Only focus loss matters. The handler unsubscribes itself, closes the popup and clears
        /// the handle.
        /// </summary>
        void OnHandleFocusChanged(bool focused)
        {
            if (focused)
                return;

            if (_handleFocusProperty is not null)
                _handleFocusProperty.FocusChanged -= OnHandleFocusChanged;
                
            _handleFocusProperty = null;
            _menuHandle?.ClosePopup();
            _menuHandle = null;
        }

        void OnMenuPlayPauseClicked()
        {
            // Chooses the request from the manager's current state. For example, with IsPlaying
            // true it sends a pause request and then sets play mode to false.
            if (AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying)
                ConnectionUnityWrapper.Instance.SendPauseScenarioRequest(0);
            else
                ConnectionUnityWrapper.Instance.SendPlayScenarioRequest(0);
            
            // The local play mode is flipped right after the request is sent, without waiting for
            // a reply. IsPlaying here still holds the pre-toggle value.
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(!AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying);
        }
        void OnStopClicked()
        {
            ConnectionUnityWrapper.Instance.SendStopScenarioRequest(0);
            // Stop sends its request and marks the simulation as not playing.
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(false);
        }
        void OnResetClicked()
        {
            ConnectionUnityWrapper.Instance.SendRestartScenarioRequest(0);
            // Restart sends its request and marks the simulation as playing again.
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(true);
        }
    }
}
