// Stand-in for Zenject's Zenject.MonoInstaller: the base of the project's scene installers.
namespace Zenject
{
    public class MonoInstaller : MonoInstallerBase
    {
    }
}
