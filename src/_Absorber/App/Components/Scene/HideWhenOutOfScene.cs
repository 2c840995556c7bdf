/*
 * Hides or shows the renderers of a map locatable as its tracking is lost or regained, and holds
 * off hiding while it is grabbed. The owning UniversalMapLocatable is found in a parent in Awake
 * or passed to SetOwner, and SetupEvents subscribes to its tracking and grab events.
 * SetupRenderTarget then chooses the target object and optional RenderLayerElement and takes
 * initial visibility from the map bounds checker. Once any network object has spawned, Spawn
 * collects renderers and applies that visibility. Kill reverses all of this for destroy and pooled
 * reuse, where KillableStart re-runs Awake and Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Config;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Maps.Region.Component;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit;
using Unity.Netcode;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Scene
{
    [AbsLog]
    public class HideWhenOutOfScene : HideWhenOutOfSceneBase, IKillableComponent
    {
        /// <summary>
        /// The auto-property's backing field is serialized, so the starting visibility can be set
        /// in the inspector; SetupRenderTarget overwrites it when a bounds checker is found.
        /// </summary>
        [field: SerializeField]
        public bool IsVisible { get; private set; }

        private UniversalMapLocatable _owner;
        /// <summary>
        /// Renderers toggled directly when no RenderLayerElement is in use; a non-empty list also
        /// stops SetupRenderTarget from resolving the target again.
        /// </summary>
        [SerializeField] private List<Renderer> renderers = new();
        private RenderLayerElement _layerElement;

        [SerializeField]
        private bool useRenderContainer = false;

        private bool _isGrabbing;
        private CancellationTokenSource _destroySource;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<HideWhenOutOfScene>());

        private static ILogger Logger => _loggerLazy.Value;
        
        private void Awake()
        {
            // Skips the lookup when an owner is already set, as after SetOwner; with no owner,
            // Awake and Start do nothing until SetOwner supplies one.
            if (_owner == null)
            {
                _owner = GetComponentInParent<UniversalMapLocatable>();
            }

            if (_owner == null)
            {
                return;
            }

            SetupEvents();
        }

        private void Start()
        {
            if (_owner == null)
            {
                return;
            }

            SetupRenderTarget();
        }

        private void OnDestroy()
        {
            Kill();
        }

        private void Kill()
        {
            _isGrabbing = false;
            
            // Cancelling ends an AwaitSpawn still waiting for the network object, so Spawn does
            // not run after the component is killed.
            _destroySource?.Cancel();
            _destroySource = null;

            _layerElement = null;

            if (_owner != null)
            {
                _owner.EventHandler.UnsubscribeToEvent(EventType.TrackedObjectLost, Hide);
                _owner.EventHandler.UnsubscribeToEvent(EventType.TrackedObjectGain, Show);
                _owner.EventHandler.UnsubscribeToEvent(EventType.GrabStart, GrabStart);
                _owner.EventHandler.UnsubscribeToEvent(EventType.GrabEnd, GrabEnd);
            }

            _owner = null;
            IsVisible = false;
            renderers.Clear();
        }

        //has to be called in OnMapLocatibleSpawned in UniversalMapLocatable
        public void SetOwner(UniversalMapLocatable owner)
        {
            if (_owner != null)
            {
                return;
            }

            _owner = owner;
            SetupEvents();
            
            // When the owner is not yet built, target setup waits for its OnFullyBuilt event
            // instead of running now.
            if (_owner.IsFullyBuilt)
                SetupRenderTarget();
            else
                _owner.OnFullyBuilt += SetupRenderTarget;
        }

        private void SetRenderTarget(GameObject targetObj)
        {
            if (_owner == null)
            {
                return;
            }

            _destroySource = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);

            // With a network bridge, renderers are collected only after its NetworkObject reports
            // spawned; otherwise at once.
            if (_owner.HasNetworkBridge)
            {
                AwaitSpawn(_owner.NetworkBridge.NetworkObject, targetObj, _destroySource.Token).Forget();
            }
            else
            {
                Spawn(targetObj);
            }
        }

        private async UniTaskVoid AwaitSpawn(NetworkObject networkObject, GameObject targetObj, CancellationToken cancelToken)
        {
            await UniTask.WaitUntil(() => networkObject.IsSpawned, cancellationToken: cancelToken);
            
            if (cancelToken.IsCancellationRequested)
            {
                return;
            }
            
            Spawn(targetObj);
        }

        private void Spawn(GameObject targetObj)
        {
            // With a RenderLayerElement the renderers list stays as it is and visibility goes
            // through the element instead.
            if (_layerElement == null)
            {
                renderers = targetObj.GetComponentsInChildren<Renderer>().ToList();
            }

            // Applies the visibility chosen in SetupRenderTarget, so an object outside the map
            // starts hidden; Hide still returns early if a grab is in progress.
            if (IsVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        
        public void Hide(AbsorberEventData e = null)
        {
            // While grabbing, tracking loss is ignored, so the object stays visible until the next
            // Hide after GrabEnd.
            if (_isGrabbing)
                return;
            
            // Direct calls pass null and are not filtered; only events marked as network events
            // are ignored.
            if (e is { IsNetworkEvent: true })
            {
                return;
            }

            if (_layerElement == null)
            {
                renderers?.ForEach(x =>
                {
                    x.forceRenderingOff = true;
                });
            }
            else
            {
                _layerElement.SetElementStatus(false, this);
            }
            
            IsVisible = false;
        }

        public void Show(AbsorberEventData e = null)
        {
            if (e is { IsNetworkEvent: true })
            {
                return;
            }

            if (_layerElement == null)
            {
                renderers?.ForEach(x =>
                {
                    x.forceRenderingOff = false;
                });
            }
            else
            {
                _layerElement.SetElementStatus(true, this);
            }

            IsVisible = true;
        }

        #region Events
        private void GrabStart(AbsorberEventData eventData)
        {
            _isGrabbing = true;
        }

        private void GrabEnd(AbsorberEventData eventData)
        {
            _isGrabbing = false;
        }
        #endregion

        void IKillableComponent.KillableAwake()
        {
            
        }

        void IKillableComponent.KillableStart()
        {
            Awake();
            Start();
        }

        void IKillableComponent.KillableDestroy()
        {
            Kill();
        }

        private void SetupEvents()
        {
            if (_owner == null)
                return;
            
            _owner.EventHandler.SubscribeToEvent(EventType.TrackedObjectLost, Hide);
            _owner.EventHandler.SubscribeToEvent(EventType.TrackedObjectGain, Show);
            _owner.EventHandler.SubscribeToEvent(EventType.GrabStart, GrabStart);
            _owner.EventHandler.SubscribeToEvent(EventType.GrabEnd, GrabEnd);
        }

        private void SetupRenderTarget()
        {
            GameObject targetObj;
            // With useRenderContainer the owner's render container and primary layer element are
            // used; otherwise this object and its own RenderLayerElement, which may be absent.
            if (useRenderContainer && _owner != null)
            {
                targetObj = _owner.RenderContainer;
                _layerElement = _owner.PrimaryRenderLayerElement;
            }
            else
            {
                targetObj = gameObject;
                _layerElement = targetObj.GetComponent<RenderLayerElement>();
            }
            
            if (_owner != null)
            {
                if (_owner.TryGetMapLocatableComponent(out Infrastructure.Maps.Utility.FactoryBoundsChecker checker))
                {
                    // An object outside the map starts hidden: IsOutsideMap true gives IsVisible
                    // false.
                    IsVisible = !checker.IsOutsideMap;
                }
                else
                {
                    Logger.Error(this, "HideWhenOutOfScene was missing FactoryBoundsChecker. Blueprint component order is invalid!");
                }
            }

            // A filled renderer list, from the inspector or an earlier Spawn, skips
            // SetRenderTarget and the initial Show or Hide.
            if (renderers.Count > 0)
                return;
            
            SetRenderTarget(targetObj);
        }

        /// <summary>
        /// At subsystem registration, before scenes load, a logger created earlier is replaced so a
        /// new play session builds a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<HideWhenOutOfScene>());
        }
    }
}
