// Stand-in for Unity's UnityEngine.Avatar (animation module): a rig description, data only.
namespace UnityEngine
{
    public class Avatar : Object
    {
        public bool isValid => true;
        public bool isHuman { get; set; }
    }
}
