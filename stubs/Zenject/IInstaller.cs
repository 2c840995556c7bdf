// Stand-in for Zenject's Zenject.IInstaller: something that adds bindings to a container.
namespace Zenject
{
    public interface IInstaller
    {
        void InstallBindings();
        bool IsEnabled { get; }
    }
}
