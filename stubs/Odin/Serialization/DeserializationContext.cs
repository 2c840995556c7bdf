// Stand-in for Odin Serializer's Sirenix.Serialization.DeserializationContext: per-call deserialization settings (none needed here).
namespace Sirenix.Serialization
{
    public sealed class DeserializationContext
    {
    }
}
