// Stand-in for Odin Serializer's Sirenix.Serialization.DebugContext: where (de)serialization logs its warnings (nothing is logged here).
namespace Sirenix.Serialization
{
    public sealed class DebugContext
    {
    }
}
