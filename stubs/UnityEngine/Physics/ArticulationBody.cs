// Stand-in for Unity's UnityEngine.ArticulationBody (physics module): present as a type only; no articulation simulation.
namespace UnityEngine
{
    public class ArticulationBody : Behaviour
    {
    }
}
