/*
 * Carries a room-scoped and user-scoped notification with a log severity and text over Netcode.
 */
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network.Primatives
{
    public struct NetworkedMessageNotificationResponse : INetworkSerializable
    {
        public uint RoomId;
        public uint UserId;
        public LogType NotificationLevel;
        public string Text;
        
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref RoomId);
            serializer.SerializeValue(ref UserId);
            serializer.SerializeValue(ref NotificationLevel);
            // A null Text is sent as an empty string, so the reading side always gets a non-null
            // string.
            Text ??= string.Empty;
            serializer.SerializeValue(ref Text);
        }
    }
}
