/*
 * Keeps an image URL, a caption string and an altitude-line flag in network variables that any
 * client can set through server RPCs, and mirrors them onto local scene objects on every peer. On
 * spawn it subscribes to each variable's change event, hides the caption and line, then replays
 * the current values so late joiners catch up. A cancellation source linked to despawn lets a
 * texture download stop when the object leaves, and despawn unsubscribes, clears server-side state
 * and destroys the held texture. A downloaded texture replaces the previous one and is announced
 * through onTextureDownloaded.
 */
using System;
using System.Threading;
using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Network;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Network.Components
{
    [AbsLog]
    public partial class NetworkImageContainer : SerializedNetworkBehaviour
    {
        // Networked Variables
        private readonly NetworkAbsVariable<FixedString4096Bytes> _targetUrl = new("");
        private readonly NetworkAbsVariable<FixedString4096Bytes> _metadataText = new("");
        private readonly NetworkAbsVariable<bool> _useAltitudeLine = new(false);

        // Non-Networked State
        private CancellationTokenSource _cts = new();
        
        public UnityEvent<Texture2D> onTextureDownloaded = new();
        [SerializeField] private TMP_Text imageExtraText;
        [SerializeField] private GameObject altLine;

        /// <summary>
        /// Created on first use; the SubsystemRegistration hook below replaces it only if it was
        /// already created, so a logger from an earlier run in the same domain is not reused.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkImageContainer>);
        private static ILogger Logger => _loggerLazy.Value;
    
        private Texture2D _currentTexture;
        /// <summary>
        /// Relies on Unity's overloaded null check, so this turns false once ResetTexture destroys
        /// the texture.
        /// </summary>
        public bool HasValidTexture => _currentTexture != null;
        public bool IsDownloadingTexture { get; private set; }
    
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NetworkImageContainer>);
        }
        
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            
            if (imageExtraText != null)
            {
                imageExtraText.gameObject.SetActive(false);
            }
            
            // Linked to despawnCancellationToken, so a despawn cancels any download started with
            // this source's token.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
            _targetUrl.OnValueChanged += OnUrlUpdated;
            _metadataText.OnValueChanged += OnMetadataChanged;
            _useAltitudeLine.OnValueChanged += OnAltitudeLineValueChanged;

            if (altLine != null)
            {
                altLine.SetActive(false);
            }
            
            // Handle late join / existing state
            if (!string.IsNullOrEmpty(_targetUrl.Value.ToString()))
                OnUrlUpdated(default, _targetUrl.Value);
            
            // Passing default as the previous value is enough here because the handler only reads
            // the new text.
            if (!string.IsNullOrEmpty(_metadataText.Value.ToString()))
                OnMetadataChanged(default, _metadataText.Value);

            // Always called, even for false, so the line ends up matching the replicated flag
            // after being hidden above.
            OnAltitudeLineValueChanged(false, _useAltitudeLine.Value);
        }
        
        private void OnAltitudeLineValueChanged(bool previous, bool newValue)
        {
            if (altLine == null)
            {
                return;
            }
            altLine.SetActive(newValue);
        }

        private void OnMetadataChanged(FixedString4096Bytes previous, FixedString4096Bytes text)
        {
            string fullText = text.ToString();
            // Empty text returns early, so clearing the variable leaves any earlier caption
            // visible; only OnNetworkSpawn hides it.
            if (string.IsNullOrEmpty(fullText) || imageExtraText == null)
            {
                return;
            }
            
            imageExtraText.gameObject.SetActive(true);
            imageExtraText.text = fullText;
        }

        public override void OnNetworkDespawn()
        {
            // Cancels before cleanup so a download still awaiting sees IsCancellationRequested and
            // does not install its texture.
            if (!_cts.IsCancellationRequested) _cts.Cancel();
            _targetUrl.OnValueChanged -= OnUrlUpdated;
            _metadataText.OnValueChanged -= OnMetadataChanged;
            _useAltitudeLine.OnValueChanged -= OnAltitudeLineValueChanged;
            base.OnNetworkDespawn();
            
            // Reset state for pooling/clean up
            if (IsServer)
            {
                // Only the server may write these variables; resetting them lets a pooled instance
                // spawn again with empty state.
                _targetUrl.Value = "";
                _metadataText.Value = "";
                _useAltitudeLine.Value = false;
            }
            
            ResetTexture();
        }

        public void SetImageUrl(string url)
        {
            SetImageUrlRpc(url);
        }

        public void SetImageExtraText(string text)
        {
            // A null text never reaches the RPC, and neither does any text from an instance
            // without a caption label.
            if (text == null || imageExtraText == null)
            {
                return;
            }
            SetImageExtraTextRpc(text);
        }

        public void SetUseAltitudeLine(bool useAltitudeLine)
        {
            SetUseAltitudeLineRpc(useAltitudeLine);
        }

        // ------------------------------------------------------------------
        // Rpc Methods
        // ------------------------------------------------------------------

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void SetUseAltitudeLineRpc(bool useAltitudeLine)
        {
            _useAltitudeLine.Value = useAltitudeLine;
        }
        
        /// <summary>
        /// RequireOwnership false lets any client call these; DeferLocal false runs the body
        /// immediately when the caller is the server.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void SetImageUrlRpc(FixedString4096Bytes url)
        {
            _targetUrl.Value = url;
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void SetImageExtraTextRpc(FixedString4096Bytes text)
        {
            _metadataText.Value = text;
        }

        // ------------------------------------------------------------------
        // Download Logic
        // ------------------------------------------------------------------
        
        private async UniTask<Texture2D> DownloadTexture(CancellationToken token)
        {
            var client = AbsHttpClient.GetClient();
            // Reads the URL current at the time of the call, not the one that triggered the
            // download.
            var downloadedTexture = await client.GetAsTexture(_targetUrl.Value.ToString(), token);
            
            // Check if we were despawned/cancelled while waiting
            if (_cts.IsCancellationRequested || downloadedTexture == null)
            {
                // If invalid, fall back to black
                return Texture2D.blackTexture;
            }

            // The old texture is destroyed only after a successful download, so the previous image
            // stays valid until replaced; on cancel or a null result the shared black texture is
            // returned and _currentTexture is left untouched.
            ResetTexture();

            _currentTexture = downloadedTexture;
            _currentTexture.name = "Downloaded Network Image";
            
            // Listeners get the texture this component owns; it is destroyed on the next
            // successful download or on despawn.
            onTextureDownloaded.Invoke(_currentTexture);
            return _currentTexture;
        }

        private void ResetTexture()
        {
            if (_currentTexture != null)
            {
                // Textures created at runtime are not freed by the garbage collector, so each
                // replaced one must be destroyed explicitly.
                Destroy(_currentTexture);
            }
            _currentTexture = null;
        }
    }
}
