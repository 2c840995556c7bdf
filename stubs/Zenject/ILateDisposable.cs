// Stand-in for Zenject's Zenject.ILateDisposable: called after the IDisposables when the context is destroyed.
namespace Zenject
{
    public interface ILateDisposable
    {
        void LateDispose();
    }
}
