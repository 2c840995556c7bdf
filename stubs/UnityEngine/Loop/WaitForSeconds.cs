// Stand-in for Unity's UnityEngine.WaitForSeconds (core module): a coroutine waits this many scaled seconds of Time.time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
