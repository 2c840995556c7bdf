// Stand-in for Unity's UnityEngine.XR.Management.XRLoader: loads an XR provider and its subsystems.
namespace UnityEngine.XR.Management
{
    public abstract class XRLoader : ScriptableObject
    {
        public virtual bool Initialize() => true;

        public virtual bool Start() => true;

        public virtual bool Stop() => true;

        public virtual bool Deinitialize() => true;

        public abstract T GetLoadedSubsystem<T>() where T : class;
    }
}
