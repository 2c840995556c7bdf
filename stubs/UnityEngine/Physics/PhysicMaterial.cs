// Stand-in for Unity's UnityEngine.PhysicMaterial (physics module): friction/bounce values, data only.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }
}
