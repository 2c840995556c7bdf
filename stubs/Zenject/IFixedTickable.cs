// Stand-in for Zenject's Zenject.IFixedTickable: called every physics step (FixedUpdate) by the context's kernel.
namespace Zenject
{
    public interface IFixedTickable
    {
        void FixedTick();
    }
}
