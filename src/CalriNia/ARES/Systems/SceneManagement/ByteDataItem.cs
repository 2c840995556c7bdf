/*
 * Holds one split chunk: its type id and payload bytes, with the array kept as given; ToString
 * prints only the id.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    internal readonly struct ByteDataItem
    {
        public readonly int TypeId;
        public byte[] Bytes { get; }

        public ByteDataItem(int typeId, byte[] bytes)

        {
            this.TypeId = typeId;
            this.Bytes = bytes;
        }

        public override string ToString()
        {
            return $"Type: {this.TypeId}";
        }
    }
}
