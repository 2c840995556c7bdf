// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARSessionOrigin: the origin of session space with its camera.
namespace UnityEngine.XR.ARFoundation
{
    public class ARSessionOrigin : MonoBehaviour
    {
        [SerializeField]
        private Camera m_Camera;

        public Camera camera
        {
            get => m_Camera;
            set => m_Camera = value;
        }

        public Transform trackablesParent => transform;
    }
}
