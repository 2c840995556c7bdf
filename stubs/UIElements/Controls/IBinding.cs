// Stand-in for Unity's UnityEngine.UIElements.IBinding (UI Toolkit): a serialized-property binding.
namespace UnityEngine.UIElements
{
    public interface IBinding
    {
        void PreUpdate();
        void Update();
        void Release();
    }
}
