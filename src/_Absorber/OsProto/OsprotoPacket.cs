/*
 * Holds one Osproto frame's header fields and raw protobuf payload, as returned by
 * OsprotoProtocol.Parse and consumed by Build.
 */
using Absorber.Protocol;

namespace _Absorber.OsProto
{
    public class OsprotoPacket
    {
        public byte CollectorId { get; set; }
        public ushort SensorId { get; set; }
        /// <summary>
        /// Only the low byte goes on the wire.
        /// </summary>
        public int Counter { get; set; }
        public MessageId MessageId { get; set; }
        public byte[] Message { get; set; }

        public OsprotoPacket(byte collectorId,
            ushort sensorId,
            int counter,
            MessageId messageId,
            byte[] message)
        {
            CollectorId = collectorId;
            SensorId = sensorId;
            Counter = counter;
            MessageId = messageId;
            Message = message;
        }
    }
}
