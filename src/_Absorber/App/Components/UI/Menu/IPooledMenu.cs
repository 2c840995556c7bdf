using _Absorber.Core.ObjectPool.Abstract;

namespace _Absorber.App.Components.UI.Menu
{
    /// <summary>
    /// A menu that is taken from and given back to a pool: killable (its owner learns when it
    /// goes back) and told by the pool when it is handed out and returned.
    /// </summary>
    public interface IPooledMenu : IKillable, IKillableComponent
    {
    }
}
