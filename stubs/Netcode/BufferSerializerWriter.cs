// Stand-in for Netcode for GameObjects' BufferSerializerWriter: the writing side of a BufferSerializer.
namespace Unity.Netcode
{
    /// <summary>
    /// Unlike Netcode, where BufferSerializer hands each call to its BufferSerializerWriter, this
    /// stub's writer only reports its mode and gives out the FastBufferWriter. BufferSerializer
    /// does the writing itself.
    /// </summary>
    public struct BufferSerializerWriter : IReaderWriter
    {
        private FastBufferWriter m_Writer;

        public BufferSerializerWriter(FastBufferWriter writer)
        {
            m_Writer = writer;
        }

        public bool IsReader => false;

        public bool IsWriter => true;

        public FastBufferReader GetFastBufferReader() => throw new System.InvalidOperationException("Cannot retrieve a FastBufferReader from a serializer where IsReader is false");

        public FastBufferWriter GetFastBufferWriter() => m_Writer;
    }
}
