// Stand-in for Unity's UnityEngine.RuntimeAnimatorController (animation module): a controller asset holding clips.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips = new AnimationClip[0];

        public AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }
}
