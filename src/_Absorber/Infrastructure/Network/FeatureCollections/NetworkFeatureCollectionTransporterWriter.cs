/*
 * Uploads features from a client to the server as a sequence of unnamed messages that
 * NetworkFeatureCollectionTransporterReader decodes. UploadFeatures cancels any running upload,
 * then the pipeline sends Init with the count and layer name, sends the features in size-limited
 * blocks one frame apart, and ends with Finalize or, on cancellation or error, Cancel. Progress is
 * reported after each block, and the outcome is returned as an UploadStatusCode with the reason
 * kept in UploadStatusCodeMessage. All messages share the reader's hash and operation bytes, so
 * both sides must agree on that layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using Absorber;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Network.FeatureCollections
{
    [AbsLog]
    public class NetworkFeatureCollectionTransporterWriter : IDisposable
    {
        public enum UploadStatusCode
        {
            Success = 0,
            Cancelled = 1,
            Error = 2
        }

        /// <summary>
        /// Must equal the reader's MessageHash or the server ignores these messages.
        /// </summary>
        private const int MessageHash = 0x6C9CAAAF;
        private const int HeaderSize = 6;
        private static readonly int PointSize = 12;
        /// <summary>
        /// Payload byte budget per SendFeatures block; only a block above it is sent with
        /// fragmented delivery.
        /// </summary>
        private const int DefaultNonFragmentedMessageMaxSize = 1296;
        /// <summary>
        /// Static, so it is shared by every writer instance: starting an upload on any instance, or
        /// disposing any instance, cancels an upload running on another.
        /// </summary>
        private static CancellationTokenSource _uploadSource = new();

        private readonly NetworkManager _manager;

        private int _featureCount;
        private int _uploadCount;

        [UsedImplicitly]
        public readonly IProgress<float> UploadProgress = new Progress<float>();

        /// <summary>
        /// Explains the status most recently returned by UploadFeatures.
        /// </summary>
        public string UploadStatusCodeMessage { get; private set; } = "";

        public NetworkFeatureCollectionTransporterWriter()
        {
            if (NetworkManager.Singleton == null) return;
            _manager = NetworkManager.Singleton;
        }

        public async Cysharp.Threading.Tasks.UniTask<UploadStatusCode> UploadFeatures(
            IEnumerable<DynamicFeature> features, string layerName, CancellationToken token)
        {
            if (_manager == null)
            {
                UploadStatusCodeMessage = "Network Manager was Null!";
                return UploadStatusCode.Error;
            }

            // If we are uploading something, cancel it.
            _uploadSource.Cancel();
            // Linking to the caller's token lets either a newer upload or the caller stop this
            // one.
            _uploadSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            return await ClientUploadPipeline(features, layerName, _uploadSource.Token);
        }

        private async Cysharp.Threading.Tasks.UniTask<UploadStatusCode> ClientUploadPipeline(
            IEnumerable<DynamicFeature> features, string layerName, CancellationToken token)
        {
            try
            {
                // The sequence is enumerated here and again in ClientSendFeatures, so it must
                // yield the same items both times.
                _featureCount = features.Count();
                _uploadCount = 0;
                ClientInitUpload(_featureCount, layerName);
                await ClientSendFeatures(features, token);
                // ClientSendFeatures returns early on cancellation instead of throwing, so the
                // token is checked here to send Cancel rather than Finalize.
                if (token.IsCancellationRequested)
                {
                    ClientCancelUpload();
                    UploadStatusCodeMessage = "Upload was cancelled by another upload event";
                    return UploadStatusCode.Cancelled;
                }

                ClientFinalizeFeatures();
                UploadStatusCodeMessage = "Upload successful!";

                return UploadStatusCode.Success;
            }
            catch (Exception e)
            {
                UploadStatusCodeMessage = $"An error occured uploading the json {layerName}: {e}";
                Logger.ZLogError($"{UploadStatusCodeMessage}");
                // Tells the server to drop the partial upload; the reader refuses a new Init while
                // one from this client is still open.
                ClientCancelUpload();
                return UploadStatusCode.Error;
            }
        }

        private void ClientInitUpload(int featureCount, string layerName)
        {
            if (_manager == null) return;
            using var writer = new FastBufferWriter(74, Allocator.Temp);
            writer.WriteValueSafe(MessageHash);
            writer.WriteValueSafe(NetworkFeatureCollectionTransporterReader.TransportOperation.Init);
            writer.WriteValueSafe(featureCount);
            var safeLayerName = new FixedString64Bytes();
            // Layer names longer than the fixed 64-byte string are truncated instead of failing.
            safeLayerName.CopyFromTruncated(layerName);
            writer.WriteValueSafe(safeLayerName);
            NetworkUnnamedMessageUtils.SendMessageToServer(writer, NetworkDelivery.Reliable);
        }

        private async Cysharp.Threading.Tasks.UniTask ClientSendFeatures(IEnumerable<DynamicFeature> features,
            CancellationToken token)
        {
            if (_manager == null) return;
            int blockByteSize = 0;
            var blockList = new List<DynamicFeature>();
            foreach (DynamicFeature currentFeature in features)
            {
                int featureSize = currentFeature.Feature.SizeOf();
                // Example: with features of 500 bytes, two fit (1000) and the third would make
                // 1500, so the two are sent and the third starts a new block; a lone 1400-byte
                // feature first flushes an empty block and then travels alone.
                if (blockByteSize + featureSize > DefaultNonFragmentedMessageMaxSize)
                {
                    UploadFeatureBlock(blockList, blockByteSize);
                    blockByteSize = 0;
                    blockList.Clear();
                    UpdateProgress();
                    // Waits one frame between blocks; if cancelled during that wait it returns
                    // without sending the pending block.
                    if (await Cysharp.Threading.Tasks.UniTask.NextFrame(token).SuppressCancellationThrow()) return;
                }

                blockByteSize += featureSize;
                blockList.Add(currentFeature);
                // Counted when queued, so the progress reported at a flush covers exactly the
                // features already sent.
                _uploadCount++;
            }

            // Sends whatever is left, possibly a single feature larger than the limit.
            if (blockList.Count == 0) return;
            UploadFeatureBlock(blockList, blockByteSize);
        }

        private void UploadFeatureBlock(List<DynamicFeature> featuresToSend, int blockSize)
        {
            // Skips the empty flush that occurs when the block is empty and the next feature alone
            // exceeds the limit.
            if (_manager == null || blockSize == 0) return;

            using var writer = new FastBufferWriter(HeaderSize + sizeof(int) + blockSize, Allocator.Temp);
            writer.WriteValueSafe(MessageHash);
            writer.WriteValueSafe(NetworkFeatureCollectionTransporterReader.TransportOperation.SendFeatures);
            writer.WriteValueSafe(featuresToSend.Count);
            foreach (var feature in featuresToSend)
            {
                var nativeFeature = feature.Feature;
                NetSerializer<NativeFeature>.Write(writer, ref nativeFeature);
            }

            // A block can exceed the limit only when it holds one oversized feature, which then
            // needs fragmented sequenced delivery.
            var delivery = blockSize is > DefaultNonFragmentedMessageMaxSize ? NetworkDelivery.ReliableFragmentedSequenced : NetworkDelivery.Reliable;
            NetworkUnnamedMessageUtils.SendMessageToServer(writer, delivery);
        }

        private void ClientFinalizeFeatures()
        {
            if (_manager == null) return;
            using var writer =
                new FastBufferWriter(HeaderSize, Allocator.Temp);
            writer.WriteValueSafe(MessageHash);
            writer.WriteValueSafe(NetworkFeatureCollectionTransporterReader.TransportOperation.Finalize);

            NetworkUnnamedMessageUtils.SendMessageToServer(writer, NetworkDelivery.Reliable);
        }

        private void ClientCancelUpload()
        {
            if (_manager == null) return;
            using var writer = new FastBufferWriter(HeaderSize, Allocator.Temp);
            writer.WriteValueSafe(MessageHash);
            writer.WriteValueSafe(NetworkFeatureCollectionTransporterReader.TransportOperation.Cancel);
            NetworkUnnamedMessageUtils.SendMessageToServer(writer, NetworkDelivery.Reliable);
        }

        private void UpdateProgress()
        {
            // _featureCount is positive here, since a flush needs at least one feature to have
            // been enumerated.
            var progress = (float)_uploadCount / _featureCount;
            UploadProgress.Report(progress);
        }

        public void Dispose()
        {
            // Cancels the shared source, stopping the upload currently running on any instance.
            _uploadSource.Cancel();
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<NetworkFeatureCollectionTransporterWriter>);
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkFeatureCollectionTransporterWriter>);

        #endregion Logger
    }
}
