// Stand-in for Unity's UnityEngine.ResourceRequest (core module): Resources.LoadAsync's operation; done on the next frame.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }
}
