// Stand-in for Unity's UnityEngine.PlayerLoop phase types (core module): marker structs naming the phases of the player loop (Engine's frame follows the same order).
namespace UnityEngine.PlayerLoop
{
    public struct TimeUpdate { }
    public struct Initialization { }
    public struct EarlyUpdate { }
    public struct FixedUpdate { }
    public struct PreUpdate { }
    public struct Update { }
    public struct PreLateUpdate { }
    public struct PostLateUpdate { }
}
