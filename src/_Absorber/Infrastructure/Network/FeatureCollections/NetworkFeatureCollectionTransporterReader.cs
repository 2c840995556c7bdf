/*
 * Receives feature collections uploaded by clients to the server over unnamed custom messages, one
 * upload per client at a time. Each message starts with a shared int hash and a TransportOperation
 * byte, and the dispatcher routes it to Init, SendFeatures, Finalize or Cancel. Init creates a
 * FeatureMessageStream keyed by client id with the announced feature count and layer name.
 * SendFeatures blocks append deserialized features to that stream. Finalize removes the stream and
 * raises OnUploadComplete only if exactly the announced number of features arrived. Cancel or a
 * client disconnect discards the stream without raising anything.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using Absorber;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.FeatureCollections
{
    [AbsLog]
    public class NetworkFeatureCollectionTransporterReader : IDisposable
    {
        /// <summary>
        /// Must equal the writer's MessageHash; an unnamed message whose first int differs is
        /// ignored by this reader.
        /// </summary>
        private const int MessageHash = 0x6C9CAAAF;

        /// <summary>
        /// Written as one byte right after the hash; it decides which handler reads the rest of the
        /// message.
        /// </summary>
        public enum TransportOperation : byte
        {
            Init = 0,
            SendFeatures = 1,
            Finalize = 2,
            Cancel = 3
        }

        private readonly NetworkManager _manager;
        /// <summary>
        /// Holds one in-progress upload per client id; an entry lives from Init until Finalize,
        /// Cancel or that client's disconnect.
        /// </summary>
        private readonly Dictionary<ulong, FeatureMessageStream> _activeDownloads = new();

        public Action<(DynamicFeatureCollection, string)> OnUploadComplete;

        public NetworkFeatureCollectionTransporterReader()
        {
            // On a client, or with no NetworkManager, nothing is subscribed and _manager stays
            // null, so this instance never receives messages.
            if (NetworkManager.Singleton == null || !NetworkManager.Singleton.IsServer) return;

            _manager = NetworkManager.Singleton;
            NetworkManager.Singleton.CustomMessagingManager.OnUnnamedMessage += CustomMessagingManager_OnUnnamedMessage;
            NetworkManager.Singleton.OnClientDisconnectCallback += Singleton_OnClientDisconnectCallback;
        }

        public void Dispose()
        {
            if (_manager != null && _manager.CustomMessagingManager != null)
                _manager.CustomMessagingManager.OnUnnamedMessage -= CustomMessagingManager_OnUnnamedMessage;
            OnUploadComplete = null;
        }

        private void Singleton_OnClientDisconnectCallback(ulong clientId)
        {
            // Discards a half-finished upload without raising OnUploadComplete.
            _activeDownloads.Remove(clientId);
        }

        /// <summary>
        /// Collects one client's features until exactly FeatureCount have arrived.
        /// </summary>
        private class FeatureMessageStream
        {
            private readonly DynamicFeatureCollection _featureList;

            public ulong OwnerId { get; }
            public string LayerName { get; }
            public int FeatureCount { get; }
            private int WrittenFeatures { get; set; }

            [UsedImplicitly]
            public readonly IProgress<float> DownloadProgress = new Progress<float>();

            public FeatureMessageStream(ulong ownerNetId, int featureCount, string layerName)
            {
                _featureList = new DynamicFeatureCollection();
                OwnerId = ownerNetId;
                FeatureCount = featureCount;
                LayerName = layerName;
            }

            /// <summary>
            /// The limit is checked per feature, so features read before it is hit are kept; for
            /// example with FeatureCount 5 and 3 written, a block of 4 adds two and then throws.
            /// </summary>
            public void WriteFeature(FastBufferReader reader, int featureCount)
            {
                for (int i = 0; i < featureCount; i++)
                {
                    if (WrittenFeatures >= FeatureCount)
                        throw new ArgumentOutOfRangeException(nameof(FeatureCount),
                            "Tried to write more features than expected!");

                    var feature = new NativeFeature();
                    NetSerializer<NativeFeature>.Read(reader, ref feature);
                    _featureList.Add(new DynamicFeature(feature));
                    WrittenFeatures++;
                }

                UpdateProgress();
            }

            /// <summary>
            /// Null means fewer features than announced arrived; FinalizeClientUpload treats that
            /// as an error.
            /// </summary>
            public DynamicFeatureCollection GetFeatureCollection() =>
                WrittenFeatures == FeatureCount ? _featureList : null;

            private void UpdateProgress()
            {
                // Fraction of announced features received, for example 30 of 120 reports 0.25.
                var progress = (float)WrittenFeatures / FeatureCount;
                DownloadProgress.Report(progress);
            }
        }

        private void CustomMessagingManager_OnUnnamedMessage(ulong clientId, FastBufferReader reader)
        {
            if (_manager == null) return;
            // Consumes the leading int of every unnamed message; anything not starting with this
            // protocol's hash stops here.
            reader.ReadValueSafe(out int messageHash, default(FastBufferWriter.ForPrimitives));
            if (messageHash != MessageHash) return;

            reader.ReadValueSafe(out TransportOperation op, default(FastBufferWriter.ForEnums));

            switch (op)
            {
                case TransportOperation.Init:
                    InitClientUpload(clientId, reader);
                    break;
                case TransportOperation.SendFeatures:
                    ClientSendFeaturesUpload(clientId, reader);
                    break;
                case TransportOperation.Finalize:
                    FinalizeClientUpload(clientId);
                    break;
                case TransportOperation.Cancel:
                    CancelClientUpload(clientId);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void InitClientUpload(ulong clientId, FastBufferReader reader)
        {
            // A second Init from the same client is rejected and the running upload is left
            // untouched.
            if (_activeDownloads.ContainsKey(clientId))
                throw new ArgumentException("A user attempted to start an upload while still uploading!");

            reader.ReadValueSafe(out int featureCount, default(FastBufferWriter.ForPrimitives));
            // Zero is allowed: a later Finalize then succeeds at once with an empty collection.
            if (featureCount < 0)
                throw new ArgumentOutOfRangeException(nameof(featureCount),
                    "Client attempted to upload an invalid number of features!");
            reader.ReadValueSafe(out FixedString64Bytes layerName, default(FastBufferWriter.ForFixedStrings));
            _activeDownloads[clientId] = new FeatureMessageStream(clientId, featureCount, layerName.ToString());
        }

        private void ClientSendFeaturesUpload(ulong clientId, FastBufferReader reader)
        {
            reader.ReadValueSafe(out int featureCount, default(FastBufferWriter.ForPrimitives));
            // Only Init creates the entry, so SendFeatures without a prior Init makes the indexer
            // throw.
            _activeDownloads[clientId].WriteFeature(reader, featureCount);
        }

        private void FinalizeClientUpload(ulong clientId)
        {
            // The entry is removed before completeness is checked, so an incomplete upload is
            // dropped and the client must Init again.
            if (!_activeDownloads.Remove(clientId, out var activeDownload))
                throw new ArgumentException(
                    "Client tried to finalize the upload of a feature collection before it was init");

            DynamicFeatureCollection featureCollection = activeDownload.GetFeatureCollection();
            if (featureCollection == null)
                throw new ArgumentException("Client finalized an incomplete feature collection!");
            // Passes the finished collection with its layer name to subscribers; with none
            // attached the data is dropped.
            OnUploadComplete?.Invoke((featureCollection, activeDownload.LayerName));
        }

        private void CancelClientUpload(ulong clientId)
        {
            if (!_activeDownloads.Remove(clientId, out var _))
                throw new ArgumentException("Client tried to cancel an upload when it never started!");
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Static fields can outlive a play session when Unity skips domain reload, so an
            // already created logger is replaced with a fresh lazy one at startup.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<NetworkFeatureCollectionTransporterReader>);
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkFeatureCollectionTransporterReader>);

        #endregion Logger
    }
}
