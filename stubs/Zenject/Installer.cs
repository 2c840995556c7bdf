// Stand-in for Zenject's Zenject.Installer<TDerived>: a plain installer run with the static Install(container).
using System.Collections.Generic;

namespace Zenject
{
    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }

        public static void Install(DiContainer container, IEnumerable<object> extraArgs)
        {
            container.Instantiate<TDerived>(extraArgs).InstallBindings();
        }
    }
}
