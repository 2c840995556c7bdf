// Stand-in for Unity.Netcode.IReaderWriter (Netcode for GameObjects): the reading or writing side behind a BufferSerializer.
namespace Unity.Netcode
{
    public interface IReaderWriter
    {
        bool IsReader { get; }

        bool IsWriter { get; }

        FastBufferReader GetFastBufferReader();

        FastBufferWriter GetFastBufferWriter();
    }
}
