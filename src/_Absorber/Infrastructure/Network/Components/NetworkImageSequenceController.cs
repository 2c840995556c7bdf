/*
 * Lets any peer drive a networked image sequence (load, step, play, stop), while the server does
 * the work through an ISequenceController. Each public method forwards to a server RPC, which
 * checks the loaded and busy network variables, sets busy, and runs an async step. When the step
 * ends, busy is cleared and the Start/Middle/End state is recomputed. Those variables replicate to
 * clients, whose change handlers toggle the visuals and raise the UnityEvents. A step holds map
 * ownership while it waits for the image URL, an idle download and the move, then moves the map
 * locatable.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Sequence;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Mapillary;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.Serialization;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Network.Components
{
	[AbsLog]
	public partial class NetworkImageSequenceController : SerializedNetworkBehaviour
	{	
		/// <summary>
		/// Raised on every peer from the network variable change handlers, and once more on spawn
		/// for the current values.
		/// </summary>
		public UnityEvent onSetIsBusy = new UnityEvent();
		public UnityEvent onSetIsNotBusy = new UnityEvent();
		public UnityEvent onReachedEndOfSequence = new UnityEvent();
		public UnityEvent onReachedStartOfSequence = new UnityEvent();
		
		/// <summary>
		/// Cancelled by Stop and by each new play. Each play replaces it with a source linked to
		/// the despawn token. Before any play it is a plain source, so Stop just cancels that one.
		/// </summary>
		private CancellationTokenSource _sequencePlayingSource = new CancellationTokenSource();
		
		/// <summary>
		/// Written only from server-side code here; clients only read these values and react to
		/// changes.
		/// </summary>
		private readonly NetworkVariable<bool> _isLoaded = new();
		private readonly NetworkVariable<bool> _isBusy = new();
		private readonly NetworkVariable<SequenceState> _sequenceState = new();
		
		[UnityEngine.Scripting.Preserve]
		private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NetworkImageSequenceController>);
		private static ILogger Logger => _loggerLazy.Value;
		
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod() {
			// Builds a new lazy logger at subsystem registration if one was already created, so a
			// later play session in the same process asks ZLog for a fresh logger.
			if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NetworkImageSequenceController>);
		}
	}
	
	// Lifecycle
	public partial class NetworkImageSequenceController
	{
		/// <summary>
		/// The server resets the state first. Every peer then subscribes and calls each handler
		/// once with the current value as both old and new. This makes the visuals and events match
		/// state that was already replicated, so a spawn at Start or End raises its event at once.
		/// </summary>
		public override void OnNetworkSpawn()
		{
			base.OnNetworkSpawn();
			if (IsServer)
			{
				_isLoaded.Value = false;
				_isBusy.Value = false;
				_sequenceState.Value = SequenceState.Middle;
			}
			_previousImageAzimuth = null;
			_isLoaded.OnValueChanged += OnSequenceLoaded;
			_isBusy.OnValueChanged += OnBusyStatusChanged;
			_sequenceState.OnValueChanged += OnSequenceStateChanged;

			OnSequenceLoaded(_isLoaded.Value, _isLoaded.Value);
			OnBusyStatusChanged(_isBusy.Value, _isBusy.Value);
			OnSequenceStateChanged(_sequenceState.Value, _sequenceState.Value);
		}
		
		public override void OnNetworkDespawn()
		{
			// Hides the visuals before unsubscribing, so a despawned controller never stays shown.
			sequenceControllerVisuals.SetActive(false);
			_isLoaded.OnValueChanged -= OnSequenceLoaded;
			_isBusy.OnValueChanged -= OnBusyStatusChanged;
			_sequenceState.OnValueChanged -= OnSequenceStateChanged;
			base.OnNetworkDespawn();
		}
	}

	// Events
	public partial class NetworkImageSequenceController
	{
		private void OnSequenceStateChanged(SequenceState previous, SequenceState newValue)
		{
			// Middle raises nothing; only a change into Start or End raises an event.
			switch (newValue)
			{
				case SequenceState.Start:
					onReachedStartOfSequence.Invoke();
					break;
				case SequenceState.End:
					onReachedEndOfSequence.Invoke();
					break;
				case SequenceState.Middle:
				default:
					return;
				
			}
		}

		private void OnBusyStatusChanged(bool previous, bool newValue)
		{
			if (newValue)
				onSetIsBusy.Invoke();
            else
                onSetIsNotBusy.Invoke();
		}
		
		private void OnSequenceLoaded(bool previous, bool newValue)
		{
			sequenceControllerVisuals.SetActive(newValue);
		}
	}

	// Main
	public partial class NetworkImageSequenceController
	{
		private enum SequenceState
		{
			Start,
			Middle,
			End,
		}
		
		public void LoadSequence(string imageMetadata, string sequenceId)
		{
			LoadSequenceServerRpc(imageMetadata, sequenceId);
		}
		
		/// <summary>
		/// Without DeferLocal, a call made on the host runs this at once instead of on a later
		/// frame.
		/// </summary>
		[Rpc(SendTo.Server, RequireOwnership = false)]
		private void LoadSequenceServerRpc(string imageMetadata, string sequenceId)
		{
			LoadSequenceServerAsync(imageMetadata, sequenceId).Forget();
		}

		private async UniTaskVoid LoadSequenceServerAsync(string imageId, string sequenceId)
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			// Loaded is set before the await, so the visuals appear and later RPCs pass the loaded
			// check during the load. Busy holds them off until the load finishes.
			_isLoaded.Value = true;
			_isBusy.Value = true;
			await SequenceController.LoadSequence(imageId, sequenceId, despawnCancellationToken);
			_isBusy.Value = false;
			
			_previousImageAzimuth = SequenceController.GetCurrentImageAzimuth();
			UpdateSequencePosition();
		}
		
		public void LoadCurrentImage()
		{
			LoadCurrentImageServerRpc();
		}
		
		[Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
		private void LoadCurrentImageServerRpc()
		{
			// Only the loaded flag is checked here, so this can run while a step is in progress.
			if (!_isLoaded.Value)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is not loaded");
				return;
			}
			LoadCurrentImageServerAsync().Forget();
		}

		private async UniTask LoadCurrentImageServerAsync()
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			var imageUrl = await SequenceController.GetCurrentImageUrl(despawnCancellationToken);
			// With no URL, the shown image is left unchanged.
			if (imageUrl == null)
			{
				Logger.Warning(this, $"{nameof(SequenceController)} could not find url for current image!");
				return;
			};
			
			networkImage.SetImageUrl(imageUrl);
		}

		public void GotoNextImage()
		{
			GotoNextImageServerRpc();
		}
		
		[Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
		private void GotoNextImageServerRpc()
		{
			if (!_isLoaded.Value)
			{
				Logger.Warning(this, $"{this.GetMethodName()} called when the sequence wasn't loaded!");
				return;
			}
			if (_isBusy.Value)
			{
				Logger.Debug(this, $"{this.GetMethodName()} called when the sequence is busy.");
				return;
			}

			// Returns quietly, with busy untouched, unless the active map's RPC object is owned by
			// the server.
			if (!ActiveMap.NetworkRPC.IsOwnedByServer) return;
			_isBusy.Value = true;
			// The chain clears busy once the step finishes, then recomputes Start/Middle/End from
			// the new position.
			GotoNextImageServerAsync(despawnCancellationToken).ContinueWith(() => _isBusy.Value = false)
				.ContinueWith(_ => UpdateSequencePosition());
		}

		private async UniTask GotoNextImageServerAsync(CancellationToken token = default)
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			// Fetching the URL and setting the image form one task. A null URL skips setting the
			// image.
			var downloadImageTask = SequenceController.GetNextImageUrl(token).ContinueWith(url =>
			{
				if (url != null) networkImage.SetImageUrl(url);
			});

			// MoveToNextImage starts when the argument is evaluated, so the move runs alongside
			// the URL fetch rather than after it.
			await GotoImageServerAsync(downloadImageTask, SequenceController.MoveToNextImage(token), token);
		}

		public void GotoPreviousImage()
		{
			GotoPreviousImageServerRpc();
		}
		
		[Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
		private void GotoPreviousImageServerRpc()
		{
			if (!_isLoaded.Value)
			{
				Logger.Warning(this, $"{this.GetMethodName()} called when the sequence wasn't loaded!");
				return;
			}
			if (_isBusy.Value)
			{
				Logger.Debug(this, $"{this.GetMethodName()} called when the sequence is busy.");
				return;
			}

			if (!ActiveMap.NetworkRPC.IsOwnedByServer) return;
			_isBusy.Value = true;
			GotoPreviousImageServerAsync(despawnCancellationToken).ContinueWith(() => _isBusy.Value = false)
				.ContinueWith(_ => UpdateSequencePosition());
		}

		private async UniTask GotoPreviousImageServerAsync(CancellationToken token = default)
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			var downloadImageTask = SequenceController.GetPreviousImageUrl(token).ContinueWith(url =>
			{
				if (url != null) networkImage.SetImageUrl(url);
			});
			
			await GotoImageServerAsync(downloadImageTask, SequenceController.MoveToPreviousImage(token), token);
		}
		
		/// <summary>
		/// Both tasks are already running when passed in. This method only waits for them while
		/// holding ownership, then moves the locatable.
		/// </summary>
		private async UniTask GotoImageServerAsync(UniTask imageTask, UniTask moveTask, CancellationToken token = default)
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			if (!ActiveMap.NetworkRPC.IsOwnedByServer) return;
			// Ownership is requested before waiting and returned after it, whether the wait ended
			// normally, failed or was cancelled.
			ActiveMap.NetworkOwnershipManager.RequestOwnership(this, true);
			
			// Finishes once the network image reports no texture download, so the step does not
			// end during a download.
			var downloadWhenNotBusy = UniTask
				.WaitUntil(() => !networkImage.IsDownloadingTexture, cancellationToken: token);
			
			try
			{
				// Cancellation ends the wait without throwing; any other exception is logged and
				// ownership is still returned.
				await UniTask
					.WhenAll(imageTask, downloadWhenNotBusy, moveTask)
					.AttachExternalCancellation(token)
					.SuppressCancellationThrow();
			}
			catch (Exception e)
			{
				Logger.Error(this, $"{this.GetMethodName()} failed: {e}");
			}
			
			ActiveMap.NetworkOwnershipManager.ReturnOwnership(this);
			// A cancelled step leaves the locatable where it was.
			if (token.IsCancellationRequested) return;
			
			UpdateLocatablePosition();
		}
		
		public void PlaySequenceForward()
		{
			PlaySequenceForwardServerRpc();
		}
		
		[Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
		private void PlaySequenceForwardServerRpc()
		{
			if (!_isLoaded.Value)
			{
				Logger.Warning(this, $"{this.GetMethodName()} called when the sequence wasn't loaded!");
				return;
			}
			if (_isBusy.Value)
			{
				Logger.Debug(this, $"{this.GetMethodName()} called when the sequence is busy.");
				return;
			}
			
			if (!ActiveMap.NetworkRPC.IsOwnedByServer) return;
			_isBusy.Value = true;
			PlaySequenceForwardServerAsync(despawnCancellationToken).ContinueWith(() => _isBusy.Value = false)
				.ContinueWith(_ => UpdateSequencePosition());
		}
		
		private async UniTask PlaySequenceForwardServerAsync(CancellationToken token)
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			// Cancels any play already running, so only one loop drives the sequence at a time.
			if (!_sequencePlayingSource.IsCancellationRequested) _sequencePlayingSource.Cancel();
			_sequencePlayingSource = CancellationTokenSource.CreateLinkedTokenSource(token);
			token = _sequencePlayingSource.Token;
			
			var currentPosition = -1;
			// Starting at -1 forces at least one step. Each pass records the position and then
			// steps. If the position reads 9 both before and after a step, the loop ends; it also
			// ends on cancellation from Stop or despawn.
			while (!token.IsCancellationRequested && SequenceController.CurrentSequencePosition != currentPosition)
			{
				currentPosition = SequenceController.CurrentSequencePosition;
				await GotoNextImageServerAsync(token);
			}
		}

		public void PlaySequenceBackwards()
		{
			PlaySequenceBackwardsServerRpc();
		}
		
		[Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
		private void PlaySequenceBackwardsServerRpc()
		{
			if (!_isLoaded.Value)
			{
				Logger.Warning(this, $"{this.GetMethodName()} called when the sequence wasn't loaded!");
				return;
			}
			if (_isBusy.Value)
			{
				Logger.Debug(this, $"{this.GetMethodName()} called when the sequence is busy.");
				return;
			}
			
			if (!ActiveMap.NetworkRPC.IsOwnedByServer) return;
			_isBusy.Value = true;
			PlaySequenceBackwardsServerAsync(despawnCancellationToken).ContinueWith(() => _isBusy.Value = false)
				.ContinueWith(_ => UpdateSequencePosition());
		}
		
		private async UniTask PlaySequenceBackwardsServerAsync(CancellationToken token)
		{
			if (SequenceController == null)
			{
				Logger.Error(this, $"{this.GetMethodName()} called when SequenceController is null");
				return;
			}
			// Same single-play rule and linked token as the forward play.
			if (!_sequencePlayingSource.IsCancellationRequested) _sequencePlayingSource.Cancel();
			_sequencePlayingSource = CancellationTokenSource.CreateLinkedTokenSource(token);
			token = _sequencePlayingSource.Token;
			
			var currentPosition = -1;
			// Mirrors the forward loop: the loop stops once a backward step leaves the position
			// unchanged.
			while (!token.IsCancellationRequested && SequenceController.CurrentSequencePosition != currentPosition)
			{
				currentPosition = SequenceController.CurrentSequencePosition;
				await GotoPreviousImageServerAsync(token);
			}
		}
		
		public void StopSequencePlaying()
		{
			StopSequencePlayingServerRpc();
		}
		
		[Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
		private void StopSequencePlayingServerRpc()
		{
			// Skips Cancel when the source is already cancelled. Busy is left set here; the
			// running step or the cancelled play task clears it and updates the position as it
			// finishes.
			if (!_sequencePlayingSource.IsCancellationRequested)
				_sequencePlayingSource.Cancel();

			// Recomputes the state at once from the current position, without waiting for the
			// cancelled loop.
			UpdateSequencePosition();
		}

	}

	public partial class NetworkImageSequenceController
	{
		private float? _previousImageAzimuth;
		
		/// <summary>
		/// Moves the map locatable that owns the hook to the current image's location and turns the
		/// hook to that image's azimuth.
		/// </summary>
		private void UpdateLocatablePosition()
		{
			var locatableParent = mapLocatableHook.GetOwner();
			// Returns when the hook has no owner or no image location is available.
			if (locatableParent == null) return;
			var locatableLocation = SequenceController?.GetCurrentImageLocation();
			if (locatableLocation == null) return;
			// Only latitude and longitude come from the image; both altitudes are kept from the
			// locatable's current coordinates.
			locatableLocation.Altitude = locatableParent.MapCoords.Altitude;
			locatableLocation.RelativeAltitude = locatableParent.MapCoords.RelativeAltitude;
			locatableParent.UpdateLocationOnMap(locatableLocation, true);

			// Falls back to an azimuth of 0 when there is no controller or no azimuth.
			var newAzimuth = SequenceController?.GetCurrentImageAzimuth() ?? 0;
			mapLocatableHook.UpdateImageAzimuth(newAzimuth);
		}
		
		private void UpdateSequencePosition()
		{
			// Returns when there is no controller or the object is not spawned.
			if (SequenceController == null || !IsSpawned) return;
			// Start is checked before End, so a sequence reporting both, such as one with a single
			// image, counts as Start.
			if (SequenceController.IsAtStartOfSequence) {
				_sequenceState.Value = SequenceState.Start;
				return;
			}
			if (SequenceController.IsAtEndOfSequence) {
				_sequenceState.Value = SequenceState.End;
				return;
			}
			_sequenceState.Value = SequenceState.Middle;
		}
		
		/// <summary>
		/// Odin serializes this interface-typed field, so any ISequenceController implementation
		/// can be assigned.
		/// </summary>
		[OdinSerialize]
		public ISequenceController SequenceController;
		[SerializeField]
		private NetworkImageContainer networkImage;
		[SerializeField]
		private NetworkImageToLocatableHook mapLocatableHook;
		[SerializeField]
		private GameObject sequenceControllerVisuals;
		[SerializeField]
		private MatchPosition imagePositionMatch;

		/// <summary>
		/// Draws a yellow wire sphere in the editor at each point of a Mapillary sequence. Each
		/// point is placed on the map surface, using coordinate 0 as longitude and coordinate 1 as
		/// latitude.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			if (SequenceController is not MapillarySequenceController mapillaryController) return;
			if (ActiveMap.IsInvalid) return;
			Gizmos.color = Color.yellow;
            for(var i = 0; i < mapillaryController.sequence.Count; i++){
				var coordinates = mapillaryController.sequence[i].Geometry?.Coordinates;
				// Points without geometry are skipped.
				if (coordinates == null) continue;
				var location = new Location
				{
					Longitude = coordinates[0],
					Latitude = coordinates[1]
				};
				location = LocationMapService.Instance.GetSurfaceLocationAtLocation(location);
				Gizmos.DrawWireSphere(LocationMapService.Instance.MapToWorldPosition(location), 0.025f);
			}
		}
	}
}
