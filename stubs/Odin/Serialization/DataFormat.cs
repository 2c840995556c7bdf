// Stand-in for Odin Serializer's Sirenix.Serialization.DataFormat: the byte format of a serialized graph.
namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary = 0,
        JSON = 1,
        Nodes = 2,
    }
}
