// Stand-in for Netcode for GameObjects' BufferSerializerReader: the reading side of a BufferSerializer.
namespace Unity.Netcode
{
    /// <summary>
    /// Unlike Netcode, where BufferSerializer hands each call to its BufferSerializerReader, this
    /// stub's reader only reports its mode and gives out the FastBufferReader. BufferSerializer
    /// does the reading itself.
    /// </summary>
    public struct BufferSerializerReader : IReaderWriter
    {
        private FastBufferReader m_Reader;

        public BufferSerializerReader(FastBufferReader reader)
        {
            m_Reader = reader;
        }

        public bool IsReader => true;

        public bool IsWriter => false;

        public FastBufferReader GetFastBufferReader() => m_Reader;

        public FastBufferWriter GetFastBufferWriter() => throw new System.InvalidOperationException("Cannot retrieve a FastBufferWriter from a serializer where IsWriter is false");
    }
}
