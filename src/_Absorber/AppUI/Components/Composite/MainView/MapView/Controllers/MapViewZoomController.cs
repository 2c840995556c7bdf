/*
 * Binds a zoom slider to the active map's zoom level, converting between map zoom and slider units
 * by a factor of 100, and coordinates network ownership so only the owner drives the zoom. Bind
 * waits asynchronously until the map is valid and loaded, then sets the slider range and value and
 * subscribes to ownership changes, zoom signals and slider changes. Unbind cancels a pending wait,
 * detaches the handlers and zeroes the slider. Each slider move requests ownership and restarts a
 * one-second timer that returns it.
 */
using _Absorber.AppUI.Components.Field.CompositeFields.AdjustmentScroller;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Cysharp.Threading.Tasks;
using static Doozy.Runtime.Signals.StreamId;
using JetBrains.Annotations;
using Plugins.Doozy.Runtime.SignalUtility;
using System;
using System.Threading;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers
{
    [UsedImplicitly]
    public class MapViewZoomController : IUlinkController
    {
        private const float ZoomFactor = 100;
        private AdjustmentScroller _scroller;
        private NetworkObjectOwnershipManager _ownershipManager;
        private readonly SignalProcessor<DataStream, float> _mapZoomData = new(DataStream.MapZoom);
        private CancellationTokenSource _ownershipSource;
        private CancellationTokenSource _timeoutSource;
        private CancellationTokenSource _bindSource;
        /// <summary>
        /// Ownership is usable when a manager exists and this client either already owns it or may
        /// request it.
        /// </summary>
        private bool canBeOwner => _ownershipManager != null && (_ownershipManager.IsOwner || _ownershipManager.CanRequestOwnership);

        public bool RuntimeOnly => false;
        public void OnSerialize(VisualElement element)
        {
            if (element is AdjustmentScroller adjustmentScroller)
            {
                _scroller = adjustmentScroller;
            }
        }

        public void Bind()
        {
            BindAsync().Forget();
        }

        public void Unbind()
        {
            _bindSource?.Cancel();
            if (_scroller == null)
                return;
            
            if (_ownershipManager != null)
                _ownershipManager.OwnershipChanged -= OnOwnershipChanged;
            _mapZoomData.DataReceived -= OnMapZoomed;
            _scroller.UnregisterCallback<ChangeEvent<float>>(OnSliderZoomed);
            _scroller.highValue = 0;
            _scroller.lowValue = 0;
            _scroller.value = 0;
        }

        private async UniTask BindAsync()
        {
            if (_scroller == null)
                return;
            
            // The new source is created before the old one is cancelled, so a second Bind aborts
            // the first one's pending wait and only the latest continues.
            var bindSource = new CancellationTokenSource();
            _bindSource?.Cancel();
            _bindSource = bindSource;
            // SuppressCancellationThrow yields true when the wait was cancelled, which ends
            // binding without subscribing anything.
            if (await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: bindSource.Token).SuppressCancellationThrow())
                return;
            
            _ownershipManager = ActiveMap.NetworkOwnershipManager;
            _ownershipManager.OwnershipChanged += OnOwnershipChanged;

            // The slider's low end corresponds to the map's maximum zoom and its high end to the
            // minimum; for example, a zoom of 12.5 sits at 1250 on the slider.
            _scroller.lowValue = RealZoomToScrollZoom(ActiveMap.Current.GetMaxZoom());
            _scroller.highValue = RealZoomToScrollZoom(ActiveMap.Current.GetMinZoom());
            // SetWithoutNotify keeps this initial value from raising ChangeEvent and sending it
            // back to the map.
            _scroller.SetWithoutNotify(RealZoomToScrollZoom(ActiveMap.Current.GetZoomLevel()));

            _mapZoomData.DataReceived += OnMapZoomed;
            _scroller.RegisterCallback<ChangeEvent<float>>(OnSliderZoomed);
        }

        private void OnSliderZoomed(ChangeEvent<float> evt)
        {
            if (!canBeOwner)
            {
                // Without ownership rights, the slider silently snaps back to its previous value,
                // so the map zoom stays unchanged.
                _scroller?.SetWithoutNotify(evt.previousValue);
                return;
            }

            GetOwnership();
            ActiveMap.Current.SetZoomLevel(ScrollZoomToRealZoom(evt.newValue));
        }

        private void OnMapZoomed(float zoom)
        {
            // Zoom signals update the slider without notification, so they are not echoed back as
            // new zoom requests.
            _scroller?.SetWithoutNotify(RealZoomToScrollZoom(zoom));
        }
        
        private float RealZoomToScrollZoom(float realZoom) => realZoom * ZoomFactor;
        private float ScrollZoomToRealZoom(float scrollZoom) => scrollZoom / ZoomFactor;
        
        private void OnOwnershipChanged()
        {
            _scroller?.SetEnabled(canBeOwner);
            if (_scroller != null)
                _scroller.slider.SetEnabled(canBeOwner);   
        }
        
        private void GetOwnership()
        {
            if (!canBeOwner)
                return;
                
            // Each call replaces the previous ownership source; it is linked to the manager's
            // despawn token, so despawning cancels the pending return.
            _ownershipSource?.Cancel();
            _ownershipSource = CancellationTokenSource.CreateLinkedTokenSource(_ownershipManager.GetCancellationTokenOnDespawn());

            _ownershipManager?.RequestOwnership(this);
            
            ReturnOwnershipAfterTimeout(_ownershipSource.Token);
        }
        
        private void ReturnOwnershipAfterTimeout(CancellationToken ownerToken, float time = 1000)
        {
            // Restarting the timer on every slider change means ownership is returned one second
            // after the last change, not after the first.
            _timeoutSource?.Cancel();
            _timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(ownerToken);
                
            ReturnOwnershipAfterTimeoutInternal(_timeoutSource.Token, time).Forget();
        }
        
        private async UniTask ReturnOwnershipAfterTimeoutInternal(CancellationToken token, float time)
        {
            if (token.IsCancellationRequested)
                return;
            
            await UniTask.Delay(TimeSpan.FromMilliseconds(time), cancellationToken: token).SuppressCancellationThrow();
            // Nothing is returned if the wait was cancelled, or if this client neither owns the
            // object nor is filtering stale data.
            if (token.IsCancellationRequested || _ownershipManager is { IsOwner: false, IsFilteringStaleData: false })
                return;
                
            _ownershipManager?.ReturnOwnership(this);
        }
    }
}
