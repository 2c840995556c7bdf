/*
 * Toggles video projection for a locatable that has a GimbaledCamera or a
 * LocatableCameraVisualizer with data. Turning it on writes an open context menu state, waits 10
 * network ticks, opens the video window, waits 20 more ticks and then sets the unified state to
 * Projection. Turning it off sets LiveVideo. GetCurrentState reads the same three cached values.
 */
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.MapLocatables.LocatableCamera;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Unity.Netcode;

namespace _Absorber.AppUI.ContextOption {
	[UsedImplicitly]
	public class ThreeDVideoProjectionMapLocatableContextOption : MapLocatableContextOption {
		public override bool IsActive => _context != null
			&& (_context.TryGetMapLocatableComponent(out GimbaledCamera _)
				|| (_context.TryGetMapLocatableComponent(out LocatableCameraVisualizer cameraVisualizer) && cameraVisualizer.HasData));

		protected override void ActivateOptionInternal(bool value) {
			ActivateAsyncOption(value).Forget();
		}

		private async UniTaskVoid ActivateAsyncOption(bool value) {
			// This is written for both on and off, so turning off also marks the context menu
			// closed.
			_context.UpdateMapLocatableCachedValue(new ContextMenuState { open = value, instanceGuid = _context.InstanceGuid });
			if (value) {
				int netcodeTicks = 0;
				// InternalTick counts network ticks, and it is unsubscribed once both waits are
				// over.
				NetworkManager.Singleton.NetworkTickSystem.Tick += InternalTick;
				await UniTask.WaitWhile(() => netcodeTicks < 10);
				_context.UpdateMapLocatableCachedValue(new VideoWindowState { videoWindowOpen = value, instanceGuid = _context.InstanceGuid });
				// Resetting the counter makes the second wait count 20 fresh ticks, so about 30
				// ticks pass before Projection is set.
				netcodeTicks = 0;
				await UniTask.WaitWhile(() => netcodeTicks < 20);
				NetworkManager.Singleton.NetworkTickSystem.Tick -= InternalTick;

				_context.UpdateMapLocatableCachedValue(new UnifiedVideoState { state = UnifiedVideoStates.Projection, instanceGuid = _context.InstanceGuid });

				void InternalTick() {
					netcodeTicks++;
				}
			} else {
				_context.UpdateMapLocatableCachedValue(new UnifiedVideoState { state = UnifiedVideoStates.LiveVideo, instanceGuid = _context.InstanceGuid });
			}
		}

		public override bool GetCurrentState() {
			var contextMenuState = _context.GetOrCreateMapLocatableCachedValue<ContextMenuState>();
			var videoWindowState = _context.GetOrCreateMapLocatableCachedValue<VideoWindowState>();
			var unifiedVideoState = _context.GetOrCreateMapLocatableCachedValue<UnifiedVideoState>();
			// True only when all three values agree, so turning off, which sets LiveVideo, makes
			// this false.
			return contextMenuState.LastKnownValue.open && videoWindowState.LastKnownValue.videoWindowOpen && unifiedVideoState.LastKnownValue.state == UnifiedVideoStates.Projection;
		}
	}
}
