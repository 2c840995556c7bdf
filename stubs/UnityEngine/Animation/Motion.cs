// Stand-in for Unity's UnityEngine.Motion (animation module): base of animation clips.
namespace UnityEngine
{
    public class Motion : Object
    {
        public float averageDuration => 0f;
        public float averageAngularSpeed => 0f;
        public Vector3 averageSpeed => Vector3.zero;
        public float apparentSpeed => 0f;
        public bool isLooping => false;
        public bool isHumanMotion => false;
    }
}
