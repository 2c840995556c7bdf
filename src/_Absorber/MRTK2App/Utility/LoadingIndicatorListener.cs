/*
 * Shows a networked loading indicator while map tiles load. After spawn, the indicator message
 * follows the synced tileset name on every instance. Play waits 2.5 seconds, opens the indicator
 * if it is closed or closing, and starts two loops under one token. HideAboveZoom shows the
 * indicator only when the zoom is above 13.5 and a visible tile is loading. On the server,
 * UpdateLoadedTilesetAsync writes the loading state and the tileset name into network variables.
 * Stop cancels both loops and hides the indicator.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Microsoft.MixedReality.Toolkit.UI;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using UnityEngine;
using Unity.Netcode;
using System.Threading;
using System;
using _Absorber.Core.Singleton;
using System.Linq;
using _Absorber.Core.Network.Utils;
using Microsoft.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Core.Network.Primatives;

namespace _Absorber.MRTK2App.Utility
{
    [AbsLog]
    public class LoadingIndicatorListener : SerializedNetworkBehaviour
    {
        [SerializeField] private IProgressIndicator _progressIndicator;

        /// <summary>
        /// Name of the first loading visible tile, written by the server; each change rewrites the
        /// message through ValueChanged.
        /// </summary>
        private NetworkVariable<FixedString64Bytes> _tilesetName = new();
        /// <summary>
        /// True while any visible tile is loading; written by the server and read by HideAboveZoom.
        /// </summary>
        private NetworkVariable<bool> _tilesInView = new(default);

        private CancellationTokenSource _cts = new CancellationTokenSource();

        public override void OnNetworkSpawn() {
            base.OnNetworkSpawn();
            _tilesetName.OnValueChanged += ValueChanged;
            // Applies a value that was synced before the subscription above, since that value
            // raises no change event.
            ValueChanged(_tilesetName.Value, _tilesetName.Value);
        }

        public async void Play() {
            // The source is linked to the despawn token, so despawning cancels the delay and the
            // loops just as Stop does.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
            await UniTask.WaitForSeconds(2.5f, cancellationToken: _cts.Token).SuppressCancellationThrow();
            // SuppressCancellationThrow makes a cancel return normally, and this check then ends
            // Play without opening anything.
            if (_cts.Token.IsCancellationRequested) return;

            // An indicator that is already open or opening falls through, and no loops are
            // started.
            switch (_progressIndicator.State) {
                case ProgressIndicatorState.Closed:
                case ProgressIndicatorState.Closing: {
                    await _progressIndicator.OpenAsync();
                    // If Stop ran during the open, the indicator is shut at once instead of
                    // staying open.
                    if (_cts.Token.IsCancellationRequested) {
                        _progressIndicator.CloseImmediate();
                        return;
                    }

                    HideAboveZoom(_cts.Token).Forget();
                    UpdateLoadedTilesetAsync(_cts.Token).Forget();
                    break;
                }
            }
        }

        public void Stop() {
            _cts.Cancel();
            _progressIndicator.MainTransform.gameObject.SetActive(false);
            // CloseImmediate runs only for an indicator that is open or opening.
            if (_progressIndicator.State is not ProgressIndicatorState.Open and not ProgressIndicatorState.Opening) return;
            _progressIndicator.CloseImmediate();
        }

        private async UniTaskVoid HideAboveZoom(CancellationToken token)
        {
            while (!token.IsCancellationRequested) {
                // Zoom 14 with a loading visible tile shows the indicator; zoom of exactly 13.5
                // hides it.
                _progressIndicator.MainTransform.gameObject.SetActive(ActiveMap.Current.GetZoomLevel() > 13.5f && _tilesInView.Value);
                await UniTask.NextFrame(token).SuppressCancellationThrow();
            }
            // Runs once the token is cancelled, leaving the indicator hidden.
            _progressIndicator.MainTransform.gameObject.SetActive(false);
        }

        private async UniTaskVoid UpdateLoadedTilesetAsync(CancellationToken token = default)
        {
            // Clients return here and only receive the synced values.
            if (IsServer == false) return;
            while (token.IsCancellationRequested == false &&
                   _progressIndicator.State is ProgressIndicatorState.Open or ProgressIndicatorState.Opening) {
                var visibleTiles = MonoBehaviourSingleton<TilesetPinManager>
                    .Instance.GetVisibleTiles();
                var currentlyLoadingTiles = MonoBehaviourSingleton<TilesetPinManager>
                    .Instance.GetCurrentlyLoadingTiles()
                    .Intersect(visibleTiles)
                    .ToList();

                var isTilesetLoadingForUser =
                    currentlyLoadingTiles.Count > 0;
                // Written only when the value differs from the current one.
                if (isTilesetLoadingForUser != _tilesInView.Value) {
                    _tilesInView.Value = isTilesetLoadingForUser;
                }

                // When nothing visible is loading, an empty name is sent.
                UpdateNetworkVariable(isTilesetLoadingForUser
                    ? currentlyLoadingTiles.FirstOrDefault().tilesetName
                    : string.Empty);
                await UniTask.NextFrame(token).SuppressCancellationThrow();
            }
        }

        private void UpdateNetworkVariable(FixedString64Bytes data) {
            _tilesetName.Value = data;
        }

        private void ValueChanged(FixedString64Bytes previous, FixedString64Bytes next)
        {
            _progressIndicator.Message = $"Loading\n{next}";
        }
    }
}
