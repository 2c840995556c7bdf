/*
 * Writes and reads scene save metadata through Netcode, packing map size, zoom and version into
 * smaller encodings that trade precision for size.
 */
using System;
using _Absorber.Core.Network.Primatives;
using UnityEngine;
using Unity.Netcode;
using UnityNetcodePerformanceTools;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad
{
    [Serializable]
    record struct NetworkSceneSaveState : INetworkSerializable
    {
        public string saveName;
        public NetworkLocation mapCenter;
        public float mapZoom;
        public int version;
        public Vector2 mapSize;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer)
            where T : IReaderWriter
        {
            // Replaces an empty name with "default" before writing, so the reader never gets an
            // empty string; this also changes the struct being written.
            if (serializer.IsWriter && string.IsNullOrEmpty(saveName))
                saveName = "default";

            serializer.SerializeValue(ref saveName);
            serializer.SerializeValue(ref mapCenter);
            NetcodeTypes.SerializeVector2AsHalf2(serializer, ref mapSize);

            if(serializer.IsWriter)
            {
                // Zoom is divided by 20 to fit the 0..1 byte encoding, e.g. zoom 10 is sent as 0.5
                // and the reader multiplies by 20 to restore it.
                float clampedZoom = (mapZoom / 20f);
                NetcodeTypes.SerializeFloatAsByteClamped01(serializer, ref clampedZoom);

            }
            else
            {
                float clampedZoom = 0f;
                NetcodeTypes.SerializeFloatAsByteClamped01(serializer, ref clampedZoom);
                mapZoom = (clampedZoom * 20f);
            }
            NetcodeTypes.SerializeIntAsUshortClamped(serializer, ref version);
        }
    }
}
