// Stand-in for Zenject's Zenject.ILateTickable: called every frame (LateUpdate) by the context's kernel.
namespace Zenject
{
    public interface ILateTickable
    {
        void LateTick();
    }
}
