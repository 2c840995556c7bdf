// Stand-in for Zenject's Zenject.InjectSources: where a dependency is looked up (this container, parents, ...).
namespace Zenject
{
    public enum InjectSources
    {
        Any,
        Local,
        Parent,
        AnyParent,
    }
}
