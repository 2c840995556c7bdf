// Stand-in for Zenject's Zenject.ScriptableObjectInstaller: an installer kept as an asset, run by its context.
using UnityEngine;

namespace Zenject
{
    public class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public virtual bool IsEnabled => true;

        public virtual void InstallBindings()
        {
            throw new ZenjectException("InstallBindings of '" + GetType().Name + "' is not overridden.");
        }
    }
}
