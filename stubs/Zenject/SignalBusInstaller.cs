// Stand-in for Zenject's Zenject.SignalBusInstaller: binds the container's SignalBus.
namespace Zenject
{
    public class SignalBusInstaller : Installer<SignalBusInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<SignalBus>().AsSingle().CopyIntoAllSubContainers();
        }
    }
}
