// Stand-in for Zenject's Zenject.ITickable: called every frame (Update) by the context's kernel.
namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }
}
