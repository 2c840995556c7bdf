/*
 * Shows a pooled progress bar over a hover target and, once the bar reports a successful Shown
 * state, builds a networked map locatable from the visualizer's image data. OnHoverStart takes a
 * bar from a pool shared by all instances, pins it above this object and listens to its state
 * changes. OnProgressChanged routes Entering, successful Shown and Hidden to handlers that show
 * the loading hint, start the build or return the bar to the pool. The static fields allow at most
 * one invoker to be open at a time: showing a new one hides the previous one, and SetGlobalLock
 * lets the open one block hovers on all others until OnExitCalled clears it.
 */
using System;
using System.Threading;
using _Absorber.App.Components.Generic.ProgressBar;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using _Absorber.Infrastructure.Maps.Mapillary.ImageRequester;
using _Absorber.Infrastructure.Utility.StateMachines;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using UnityEngine;
using ZLog = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.App.Map.Mapillary
{
    [AbsLog]
    public class MapillaryHoverInvoker : MonoBehaviour, IKillableComponent
    {
        #region FIELDS

        [SerializeField] private MapLocatableFactoryBlueprint imageBlueprint;
        [SerializeField] private MapillaryImagePointVisualizer visualizer;
        [SerializeField] private ProgressHoverBar hoverBarPrefab;

        /// <summary>
        /// Shared by every invoker; created once by the first Awake and never reset here.
        /// </summary>
        private static KillableComponentPool<ProgressHoverBar> _hoverPool;
        private ProgressHoverBar _barInstance;
        /// <summary>
        /// The invoker whose bar last reached a successful Shown state; only it may set or clear
        /// _globalLock.
        /// </summary>
        private static MapillaryHoverInvoker _currentlyOpenHook;
        private static bool _globalLock = false;

        [SerializeField] private float defaultProgressOffset = 0.1f;
        [SerializeField] private GameObject loadingHintVisual;

        /// <summary>
        /// Replaced on every successful show so an older build is cancelled before a new one
        /// starts.
        /// </summary>
        private CancellationTokenSource _cts = new();

        #endregion

        private void Awake()
        {
            // The ??= means only the first instance's hoverBarPrefab seeds the pool; later
            // instances reuse that pool even if their prefab differs.
            _hoverPool ??= new KillableComponentPool<ProgressHoverBar>(1, hoverBarPrefab.gameObject, null, "Mapillary Hover Progress Bar");
        }

        void IKillableComponent.KillableDestroy()
        {
            OnHoverEnd();
        }

        #region UTILITY

        public void OnHoverStart()
        {
            // Ignores calls that arrive before any Awake has created the pool.
            if (_hoverPool == null) return;

            // While the open invoker holds the lock, hovers on any other invoker are ignored; the
            // open one can still hover.
            if (_globalLock && _currentlyOpenHook != this) return;


            // A bar is taken and wired only once until OnHidden releases it, so repeated hover
            // starts just add the observer again.
            if (_barInstance == null)
            {
                _barInstance = _hoverPool.GetByType();
                _barInstance.onProgressComplete.AddListener(OnProgressChanged);

                MatchPosition matchPosition = _barInstance.gameObject.GetComponent<MatchPosition>();
                matchPosition.UpdateMatchLogic(MatchLogic.BoundsCenter);
                matchPosition.LocalOffset = true;
                // Offset along local up from the bounds centre; with the default 0.1 the bar sits
                // 0.1 units above it.
                matchPosition.SetTarget(transform, Vector3.up * defaultProgressOffset);
                matchPosition.enabled = true;
            }

            _barInstance.AddObserver(this);
        }

        private void OnProgressChanged(ShowHideStateMachine.ShowHideState state, bool success)
        {
            switch (state)
            {
                // Hidden is also passed in directly by OnShown and OnExitCalled to force a
                // release.
                case ShowHideStateMachine.ShowHideState.Hidden:
                    OnHidden();
                    break;
                // A Shown state reported without success is ignored, so no build starts.
                case ShowHideStateMachine.ShowHideState.Shown when success:
                    OnShown();
                    break;
                case ShowHideStateMachine.ShowHideState.Entering:
                    OnEntering();
                    break;
            }
        }

        private void OnHidden()
        {
            if (_hoverPool == null) return;
            if (_barInstance != null)
            {
                // Disabled before release so the pooled bar stops following this transform while
                // it is unused.
                _barInstance.GetComponent<MatchPosition>().enabled = false;
                _hoverPool.Release(_barInstance.gameObject);
            }

            _barInstance = null;
        }

        private void OnShown()
        {
            // Forces the previously open invoker to release its bar; if that invoker is this one,
            // its own bar is released too.
            if (_currentlyOpenHook != null) _currentlyOpenHook.OnProgressChanged(ShowHideStateMachine.ShowHideState.Hidden, true);
            _currentlyOpenHook = this;

            // Cancels the build from any earlier show; the new source is linked to
            // destroyCancellationToken, so destroying this object also stops the build.
            if (!_cts.IsCancellationRequested) _cts.Cancel();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);

            BuildMapLocatable(_cts.Token).Forget();
        }

        private void OnEntering()
        {
            loadingHintVisual.SetActive(true);
            if (_barInstance == null) return;
            _barInstance.gameObject.SetActive(true);
        }

        private async UniTaskVoid BuildMapLocatable(CancellationToken token)
        {
            var res = await visualizer.GetResponseSchema().AttachExternalCancellation(token);
            // A cancelled wait or a missing schema ends the build without creating anything.
            if (token.IsCancellationRequested || res == null) return;

            var loc = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(transform.position);
            var props = new MapLocatablePropertiesSerialized();
            
            // A fresh random id per build, so showing twice creates two separate locatables.
            long guidLong = ConversionHelper.GetRandomLongGuid();

            Quaternion forwardRotation = visualizer.ForwardRotation; 
            
            // For panoramas the rotation is replaced so the image faces along the
            // camera-to-visualizer line.
            if (res?.IsPano == true && Camera.main != null)
            {
                Vector3 direction = visualizer.transform.position - Camera.main.transform.position;

                // Taken into the visualizer's local space and flattened to y = 0 so only yaw
                // remains; e.g. camera at (0,1,-5) and an unrotated visualizer at the origin give
                // (0,-1,5), then (0,0,5), which is the identity rotation.
                direction = visualizer.transform.InverseTransformDirection(direction);
                
                direction.y = 0;
                
                forwardRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
            
            // Non-panoramic images use Width / Height as the ratio; panoramas use the fixed
            // 1.7777778f, and a missing heading becomes 0.
            props.UpdateValueOfProperty(new MapLocatableImageUrlProperty()
            {
                ImageUrl = res.ImageUrl,
                ImageId = res.ImageId,
                AspectRatio = res.IsPano == false ? res.Width / res.Height : 1.7777778f,
                SequenceId = res.SequenceId,
                ImageHeading = res?.ImageCompassRotation ?? 0f,
                IsPano = res?.IsPano == true
            });

            MapLocatableSaveState state = new()
            {
                blueprintName = imageBlueprint.BlueprintName,
                blueprintGuid = imageBlueprint.BlueprintAddress,
                instanceGuid = guidLong,
                locatableInfo = loc, 
                localRenderRot = forwardRotation,
                locatableName = "MapillaryImage",
                properties = props
            };
            
            // Hands the assembled save state to the network bridge, which performs the actual
            // creation.
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(state);
        }

        public void OnHoverEnd()
        {
            loadingHintVisual.SetActive(false);
            // Only stops observing the bar; unlike OnExitCalled, the open slot and the lock stay
            // as they are.
            if (_barInstance != null) _barInstance.RemoveObserver(this);
        }

        public void OnExitCalled()
        {
            loadingHintVisual.SetActive(false);
            if (_barInstance != null) _barInstance.RemoveObserver(this);
            // Invokers that are not open stop here; the open one hides its bar, clears the open
            // slot and drops the lock.
            if (_currentlyOpenHook == null || _currentlyOpenHook != this) return;
            _currentlyOpenHook.OnProgressChanged(ShowHideStateMachine.ShowHideState.Hidden, true);
            _currentlyOpenHook = null;
            _globalLock = false;
        }

        [UsedImplicitly]
        public void SetGlobalLock(bool lockHovering)
        {
            // Calls from any invoker that is not currently open are ignored.
            if (_currentlyOpenHook == this)
                _globalLock = lockHovering;
        }

        #endregion

        #region LOGGER

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MapillaryHoverInvoker>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Drops a logger cached in an earlier play session, so a new one is made when static
            // state survives a restart.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MapillaryHoverInvoker>);
        }

        #endregion
    }
}
