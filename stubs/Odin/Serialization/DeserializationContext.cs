// Stand-in for Odin Serializer's Sirenix.Serialization.DeserializationContext: per-call deserialization settings (the type binder).
namespace Sirenix.Serialization
{
    public sealed class DeserializationContext
    {
        public TwoWaySerializationBinder Binder { get; set; } = TwoWaySerializationBinder.Default;
    }
}
