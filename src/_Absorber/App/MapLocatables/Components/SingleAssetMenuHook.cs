/*
 * Attaches a hover progress bar and a context menu to one map locatable. Local touch or grab start
 * events take a ProgressHoverBar from a pool and add this hook as an observer. The bar's
 * onProgressComplete reports Entering, Exiting and Shown, and these write open or closed into a
 * ContextMenuState cached value held on the owner. ChangeMenuState reacts to that value on the
 * main thread by showing or hiding a pooled SingleAssetMenu. A static field remembers the hook
 * with the open menu, so opening one closes the previous one. Init must run first;
 * KillableDestroy, or the owner being killed, unsubscribes and returns both instances to their
 * pools.
 */
using _Absorber.App.Components.Generic.ProgressBar;
using _Absorber.App.Components.UI.Menu;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Maps.OnlineMaps;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Utility.StateMachines;
using Cysharp.Threading.Tasks;
using System;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.App.MapLocatables.Components
{
    [AbsLog("")]
    public class SingleAssetMenuHook: MonoBehaviour, IKillableComponent
    {
        [NonSerialized] private UniversalMapLocatable _owner;

        /// <summary>
        /// True until Init and again after teardown. HoverStart and ChangeMenuState do nothing
        /// while it is set.
        /// </summary>
        [NonSerialized] private bool _inactive = true;
        
        /// <summary>
        /// Records whether ShowMenu has run without a matching HideMenu. ChangeMenuState compares
        /// it with the shared state, so a repeated open or close value does nothing.
        /// </summary>
        [NonSerialized] private bool _menuOpened = true;

        [NonSerialized] private KillableComponentPool<ProgressHoverBar> _hoverPool;
        [NonSerialized] private KillableComponentPool<SingleAssetMenu> _menuPool;

        [NonSerialized] private ProgressHoverBar _barInstance;
        [NonSerialized] private SingleAssetMenu _menuInstance;
        [NonSerialized] private MapLocatableFactoryBlueprint _ownerBlueprint;
        [NonSerialized] private Action<SingleAssetMenu, MapLocatableFactoryBlueprint, UniversalMapLocatable> _menuFactory;

        /// <summary>
        /// Height above the anchor at which the bar's MatchPosition target is placed.
        /// </summary>
        [NonSerialized] private float _menuOffset = 0.2f;

        /// <summary>
        /// Set once the bar reaches Shown and cleared by HideMenu. SetMenusActive and
        /// SetMenusInactive only toggle objects while it is set.
        /// </summary>
        [NonSerialized] private bool _hasOpened = false;

        /// <summary>
        /// Fetched with GetOrCreate on the owner, so every reader on the same locatable shares one
        /// ContextMenuState (open flag plus InstanceGuid).
        /// </summary>
        [NonSerialized] private CachedValue<ContextMenuState> _currentMenuState;

        /// <summary>
        /// Static and shared by all hooks: the hook whose menu was opened last. ShowMenu uses it to
        /// close the previous menu.
        /// </summary>
        [NonSerialized] private static SingleAssetMenuHook _currentlyOpenHook;

        public void Init(UniversalMapLocatable owner, 
            MapLocatableFactoryBlueprint ownerBlueprint,
            KillableComponentPool<ProgressHoverBar> barPool,
            KillableComponentPool<SingleAssetMenu> menuPool,
            Action<SingleAssetMenu, MapLocatableFactoryBlueprint, UniversalMapLocatable> menuFactory,
            float menuOffset = 0.2f)
        {
            _owner = owner;
            _ownerBlueprint = ownerBlueprint;
            
            _hoverPool = barPool;
            _menuPool = menuPool;
            _menuFactory = menuFactory;
            _menuOffset = menuOffset;
            
            _owner.RegisterMapLocatableComponent(this);
            
            // When a pooled hook is initialised again, the old subscription is removed first so
            // ChangeMenuState is not called twice per change.
            if(_currentMenuState != null)
                _currentMenuState.OnValueChanged -= ChangeMenuState;
            
            _currentMenuState = _owner.GetOrCreateMapLocatableCachedValue<ContextMenuState>();
            _currentMenuState.OnValueChanged += ChangeMenuState;
            
            // RegisterEvent checks _owner, so it has to come after _owner is assigned.
            RegisterEvent();
            _menuOpened = false;
            _inactive = false;
        }

        void IKillableComponent.KillableDestroy()
        {
            UnregisterEvent();
            _menuFactory = null;
            // Unity's bool check is used here, so an owner that has been destroyed but not nulled
            // is skipped as well.
            if (_owner)
            {
                _owner.DeregisterMapLocatableComponent<SingleAssetMenuHook>(this);
                AbsorberNetworkSingleton<MapLocatableValuesNetworkManager>.Instance.ClearSelectedLocatable(_owner);
            }
            // Must run before _owner is nulled, so the bar and menu are deregistered from the owner
            // as well as released to their pools.
            HideMenu();
            _owner = null;
            _inactive = true;
            
            // Dropping the subscription means later changes to the shared value no longer reach
            // this hook once it is back in its pool.
            if(_currentMenuState != null)
                _currentMenuState.OnValueChanged -= ChangeMenuState;
            _currentMenuState = null;
        }

        #region Event Handling
        private void RegisterEvent()
        {
            if (!_owner)
                return;

            // Grab start and touch both begin a hover; grab end and touch exit both end it.
            _owner.EventHandler.SubscribeToEvent(Core.Events.EventType.GrabStart, HoverStart);
            _owner.EventHandler.SubscribeToEvent(Core.Events.EventType.GrabEnd, HoverEnd);
            _owner.EventHandler.SubscribeToEvent(Core.Events.EventType.TouchExit, HoverEnd);
            _owner.EventHandler.SubscribeToEvent(Core.Events.EventType.Touch, HoverStart);
            // UIClosed and UIVisible are removed in UnregisterEvent along with the others.
            _owner.EventHandler.SubscribeToEvent(Core.Events.EventType.UIClosed, SetMenusInactive);
            _owner.EventHandler.SubscribeToEvent(Core.Events.EventType.UIVisible, SetMenusActive);
            _owner.OnKill += OwnerOnOnKill;
        }

        private void UnregisterEvent()
        {
            if (!_owner)
                return;

            _owner.EventHandler.UnsubscribeToEvent(Core.Events.EventType.GrabStart, HoverStart);
            _owner.EventHandler.UnsubscribeToEvent(Core.Events.EventType.GrabEnd, HoverEnd);
            _owner.EventHandler.UnsubscribeToEvent(Core.Events.EventType.TouchExit, HoverEnd);
            _owner.EventHandler.UnsubscribeToEvent(Core.Events.EventType.Touch, HoverStart);
            _owner.EventHandler.UnsubscribeToEvent(Core.Events.EventType.UIClosed, SetMenusInactive);
            _owner.EventHandler.UnsubscribeToEvent(Core.Events.EventType.UIVisible, SetMenusActive);
            _owner.OnKill -= OwnerOnOnKill;
        }

        private void HoverStart(AbsorberEventData eventData)
        {
            // Network events are ignored, so only local interaction drives the bar.
            if (eventData.IsNetworkEvent || _inactive || !_owner)
                return;
            
            // The bar is created once and kept until HideMenu. Later hovers only add this hook as
            // an observer again.
            if (_barInstance == null)
            {
                _barInstance = _hoverPool.GetByType();
                _barInstance.onProgressComplete.AddListener(OnProgressChanged);
                _barInstance.transform.SetParent(_owner.UIContainer.transform);
                
                if (_barInstance.MatchPosition)
                {
                    _barInstance.MatchPosition.UpdateMatchLogic(MatchLogic.RotationMatchPosition);
                    // The bar follows the render model's top anchor when there is a render model,
                    // and the chaser container otherwise.
                    var matchTransform = _owner.RenderModel ? _owner.RenderModel.TopAnchorPoint : _owner.ChaserContainer.transform;
                    _barInstance.MatchPosition.SetTarget(matchTransform, Vector3.up * _menuOffset);
                    _barInstance.MatchPosition.enabled = true;
                }

                // The bar starts hidden. It is shown when it reports Shown or when ShowMenu runs.
                _barInstance.gameObject.SetActive(false);
                // Other IProgress<float> components on the owner are gathered with the bar itself
                // excluded. If any remain, the bar is given them to use as its progress source; if
                // none remain, it keeps its default processing.
                var progresses = _owner.GetMapLocatableComponents<IProgress<float>>().ToList();
                // Remove self
                progresses.Remove(_barInstance);
                // Set custom iprogress system to use
                if(progresses.Count != 0)
                    _barInstance.SetCustomProgressProcessor(progresses);
                
                _owner.RegisterMapLocatableComponent(_barInstance);
            }
            
            // Each HoverStart adds this hook as an observer, and HoverEnd removes it.
            _barInstance.AddObserver(this);
        }
        
        private void HoverEnd(AbsorberEventData eventData)
        {
            // HoverEnd also skips network events, and does nothing when no bar exists yet.
            if(eventData.IsNetworkEvent)
                return;
            
            if(_barInstance == null)
                return;
            
            _barInstance.RemoveObserver(this);
        }
        #endregion
        #region Menu Handling
        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SingleAssetMenuHook>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<SingleAssetMenuHook>()); //If Not Lazy loaded, then we should re-initiate the log to reflect the changes made in editor values
        }
        
        /// <summary>
        /// Maps bar states onto the shared menu state. A successful Entering writes open, and a
        /// successful Exiting writes closed, each stamped with the owner's InstanceGuid so that
        /// ChangeMenuState acts on it. Shown activates the bar and places it 0.3 above the anchor.
        /// Any other state is ignored.
        /// </summary>
        private void OnProgressChanged(ShowHideStateMachine.ShowHideState state, bool success)
        {
            if (!_owner)
                return;
            
            switch (state)
            {
                case ShowHideStateMachine.ShowHideState.Exiting:
                    if (_currentMenuState != null && success)
                    {
                        // The value is read, changed and written back whole; if ContextMenuState
                        // is a struct, changing only the copy would not reach the cached value.
                        var value = _currentMenuState.LastKnownValue;
                        value.open = false;
                        value.InstanceGuid = _owner.InstanceGuid;
                        _currentMenuState.LastKnownValue = value;
                    }
                    break;
                case ShowHideStateMachine.ShowHideState.Entering:
                    if (_currentMenuState != null && success)
                    {
                        var value = _currentMenuState.LastKnownValue;
                        value.open = true;
                        value.InstanceGuid = _owner.InstanceGuid;
                        _currentMenuState.LastKnownValue = value;
                    }
                    break;
                case ShowHideStateMachine.ShowHideState.Shown:
                    _hasOpened = true;
                    if (_barInstance != null)
                    {
                        var barParented = _barInstance.gameObject;
                        barParented.SetActive(true);
                           
                        var matchTransform = _owner.RenderModel ? _owner.RenderModel.TopAnchorPoint : _owner.ChaserContainer.transform;
                        barParented.transform.position = matchTransform.position + Vector3.up * 0.3f;
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears both flags and disables the bar's MatchPosition before releasing it, so the
        /// pooled bar stops following this owner. The bar and the menu are released to their pools
        /// and deregistered from the owner while it is still set. The static open-hook field is
        /// cleared only if it still points at this hook.
        /// </summary>
        private void HideMenu()
        {
            _menuOpened = false;
            _hasOpened = false;
            
            //Remove Bar
            if (_barInstance != null)
            {
                var barParented = _barInstance.gameObject;
                var matchPos = _barInstance.MatchPosition;
                if(matchPos)
                    matchPos.enabled = false;

                // The bar is released before it is deregistered; without an owner only the release
                // happens.
                _hoverPool.Release(barParented);
                
                if(_owner)
                    _owner.DeregisterMapLocatableComponent(_barInstance);
            }

            //Remove Menu
            if (_menuInstance != null)
            {
                _menuPool.Release(_menuInstance.gameObject);
                if(_owner)
                    _owner.DeregisterMapLocatableComponent(_menuInstance);
            }

            _barInstance = null;
            _menuInstance = null;

            if (_currentlyOpenHook == this)
                _currentlyOpenHook = null;
        }

        /// <summary>
        /// The previous open hook is read before this hook takes its place. Once the menu is built,
        /// the previous hook is sent a successful Exiting, which writes closed into its own state.
        /// For example, with A open and B opening: the static field becomes B, A's state becomes
        /// closed, and A hides without clearing the field.
        /// </summary>
        private void ShowMenu()
        {
            if(!_owner)
                return;
            
            _menuOpened = true;

            var otherHook = _currentlyOpenHook;
            _currentlyOpenHook = this;

            if (_barInstance != null)
            {
                _barInstance.gameObject.SetActive(true);
            }
            
            _menuInstance = _menuPool.GetByType();
            // The factory is optional. After KillableDestroy it is null, so the menu is left as
            // the pool returned it.
            _menuFactory?.Invoke(_menuInstance, _ownerBlueprint, _owner);
            _owner.RegisterMapLocatableComponent(_menuInstance);
            
            //Re-register bar and menu so the bar pool releases the menu.
            _menuInstance.OnMenuInteracted += () =>
            {
                ReregisterAfterFrame().Forget();
                return;

                async UniTaskVoid ReregisterAfterFrame()
                {
                    if(_barInstance == null)
                        return;
                    
                    _barInstance.AddObserver(_menuInstance);
                    await UniTask.NextFrame(destroyCancellationToken);

                    if(destroyCancellationToken.IsCancellationRequested)
                        return;

                    // HideMenu may null either instance during the frame being waited.
                    if (_barInstance == null || _menuInstance == null)
                        return;
                    _barInstance.RemoveObserver(_menuInstance);
                }
            };

            if(otherHook != null)
                otherHook.OnProgressChanged(ShowHideStateMachine.ShowHideState.Exiting, true);
        }

        /// <summary>
        /// Ensure we have this event processed on the main thread.
        /// This is important because we use UniTask stuff, which will
        /// potentially throw a thread error if we're not on the main thread.
        /// This includes DestroyCancellationToken!
        /// </summary>
        private async void ChangeMenuState(ContextMenuState state)
        {
            await UniTask.SwitchToMainThread();
            if (_inactive)
                return;
            
            if(state.InstanceGuid != _owner.InstanceGuid)
                return;
            
            if (state.open && !_menuOpened)
            {
                ShowMenu();
            }
            else if(!state.open && _menuOpened)
            {
                HideMenu();
            }
        }
        #endregion
        #region Removal Handling
        
        /// <summary>
        /// On UIVisible the bar and menu are reactivated, but only if the bar had reached Shown.
        /// </summary>
        private void SetMenusActive(AbsorberEventData eventData)
        {
            if(!_hasOpened)
                return;
            
            if (_barInstance != null)
            {
                _barInstance.gameObject.SetActive(true);
            }

            if (_menuInstance != null)
            {
                _menuInstance.gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// On UIClosed the shared state is always set to closed for this owner, which leads
        /// ChangeMenuState to hide the menu. The objects are deactivated directly only if the bar
        /// had reached Shown.
        /// </summary>
        private void SetMenusInactive(AbsorberEventData eventData)
        {
            var value = _currentMenuState.LastKnownValue;
            value.open = false;
            value.InstanceGuid = _owner.InstanceGuid;
            _currentMenuState.LastKnownValue = value;

            if(!_hasOpened)
                return;
            
            if (_barInstance != null)
            {
                _barInstance.gameObject.SetActive(false);
            }

            if (_menuInstance != null)
            {
                _menuInstance.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// The closed state is written first, while the owner and cached value still exist. The
        /// hook is then marked inactive, so a ChangeMenuState that resumes later ignores it, before
        /// teardown runs.
        /// </summary>
        private void OwnerOnOnKill(IKillable owner)
        {
            OnProgressChanged(ShowHideStateMachine.ShowHideState.Exiting, true);

            _inactive = true;
            ((IKillableComponent)this).KillableDestroy();
        }
        #endregion
    }
}
