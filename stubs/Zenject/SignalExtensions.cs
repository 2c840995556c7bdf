// Stand-in for Zenject's Zenject.SignalExtensions: DiContainer.DeclareSignal<T>().
namespace Zenject
{
    public static class SignalExtensions
    {
        /// <summary>Declares the signal type for this container's SignalBus (installed with SignalBusInstaller).</summary>
        public static DeclareSignalBinder DeclareSignal<TSignal>(this DiContainer container)
        {
            var declaration = new SignalDeclaration(typeof(TSignal));
            container.Bind<SignalDeclaration>().FromInstance(declaration);
            return new DeclareSignalBinder(declaration);
        }
    }
}
