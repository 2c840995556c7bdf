/*
 * Holds one packet's fields: a network id, a counter, a message type id and the raw message bytes,
 * all set by the constructor.
 */
using Google.Protobuf;


public class AbsprotoPacket
{
    public ulong NetworkId { get; set; }
    public int Counter { get; set; }
    public int MessageId { get; set; }
    public byte[] Message { get; set; }

    public AbsprotoPacket(ulong networkId, int counter, int messageId, byte[] message)
    {
        NetworkId = networkId;
        Counter = counter;
        MessageId = messageId;
        Message = message;
    }
}
