// Stand-in for Unity's UnityEngine.AnimatorStateInfo (animation module): the state an Animator was asked to play.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly int m_Hash;
        readonly float m_NormalizedTime;
        readonly float m_Speed;

        internal AnimatorStateInfo(int hash, float normalizedTime, float speed)
        {
            m_Hash = hash;
            m_NormalizedTime = normalizedTime;
            m_Speed = speed;
        }

        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        /// <summary>
        /// Unlike Unity, IsTag is always false, length, speedMultiplier, tagHash and loop are fixed
        /// values, and the short-name and full-path hashes are one value.
        /// </summary>
        public bool IsTag(string tag) => false;
        public int fullPathHash => m_Hash;
        public int shortNameHash => m_Hash;
        public int nameHash => m_Hash;
        public float normalizedTime => m_NormalizedTime;
        public float length => 1f;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public int tagHash => 0;
        public bool loop => false;
    }

    public struct AnimatorTransitionInfo
    {
        public bool IsName(string name) => false;
        public bool IsUserName(string name) => false;
        public int fullPathHash => 0;
        public int nameHash => 0;
        public int userNameHash => 0;
        public float duration => 0f;
        public float normalizedTime => 0f;
        public bool anyState => false;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }
}
