/*
 * Two serializable value types carry save data that Netcode reads and writes field by field: one
 * holds two tape positions and an attachment flag, the other holds two active service names.
 */
using System;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad {
    [Serializable]
    internal struct RulerSaveState : INetworkSerializable {
        public long tapeStart;
        public long tapeEnd;
        public bool isAssetAttached;
        /// <summary>
        /// Equal to default(RulerSaveState): both positions zero and no asset attached.
        /// </summary>
        public static RulerSaveState NullRuler = new() {
            tapeStart = 0,
            tapeEnd = 0,
            isAssetAttached = false
        };

        /// <summary>
        /// The same method both writes and reads, so the call order is the wire layout and must
        /// match on every peer.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter {
            serializer.SerializeValue(ref tapeStart);
            serializer.SerializeValue(ref tapeEnd);
            serializer.SerializeValue(ref isAssetAttached);
        }
    }

    [Serializable]
    internal record struct ServiceSaveState : INetworkSerializable {
        public string activeTextureService;
        public string activeElevationService;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter {
            serializer.SerializeValue(ref activeTextureService);
            serializer.SerializeValue(ref activeElevationService);
        }

        /// <summary>
        /// Allows "var (texture, elevation) = state;".
        /// </summary>
        public void Deconstruct(out string texture, out string elevation) {
            texture = activeTextureService;
            elevation = activeElevationService;
        }
    }
}
