// Stand-in for Zenject's Zenject.IInitializable: called once after the context's bindings are resolved.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }
}
