// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARSession: the AR session component; with no AR device the session state stays
// Unsupported.
namespace UnityEngine.XR.ARFoundation
{
    [DisallowMultipleComponent]
    public sealed class ARSession : MonoBehaviour
    {
        public static ARSessionState state { get; private set; } = ARSessionState.None;

        public void Reset()
        {
        }

        private void OnEnable()
        {
            state = ARSessionState.Unsupported;
        }
    }
}
