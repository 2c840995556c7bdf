// Stand-in for Odin Serializer's Sirenix.Serialization.SerializationContext: per-call serialization settings (none needed here).
namespace Sirenix.Serialization
{
    public sealed class SerializationContext
    {
    }
}
