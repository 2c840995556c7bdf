// Stand-in for Zenject's Zenject.MonoInstallerBase: an installer living on a game object, run by its context.
using UnityEngine;

namespace Zenject
{
    public class MonoInstallerBase : MonoBehaviour, IInstaller
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public virtual bool IsEnabled => enabled;

        public virtual void Start()
        {
            // Kept so the engine shows the enabled tick, as in Zenject.
        }

        public virtual void InstallBindings()
        {
            throw new ZenjectException("InstallBindings of '" + GetType().Name + "' is not overridden.");
        }
    }
}
