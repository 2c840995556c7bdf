// Stand-in for Zenject's Zenject.ScopeTypes: how long a bound object lives (one per container, per binding, per resolve).
namespace Zenject
{
    public enum ScopeTypes
    {
        Unset,
        Transient,
        Singleton,
    }
}
