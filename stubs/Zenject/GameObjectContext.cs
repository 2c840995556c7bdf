// Stand-in for Zenject's Zenject.GameObjectContext: a sub-container for one game object's hierarchy, installed when its parent container injects it.
using UnityEngine;

namespace Zenject
{
    public class GameObjectContext : Context
    {
        DiContainer _container;

        public override DiContainer Container => _container;

        [Inject]
        public void Construct(DiContainer parentContainer)
        {
            if (_container != null) return;
            _container = parentContainer.CreateSubContainer();
            _container.DefaultParent = transform;
            _container.IsInstalling = true;
            InstallInstallers(_container);
            _container.IsInstalling = false;
            foreach (var behaviour in DiContainer.InjectableMonoBehaviours(gameObject, true))
            {
                if (behaviour == this || behaviour is MonoInstallerBase) continue;
                _container.Inject(behaviour);
            }
            _container.ResolveRoots();
            var kernel = gameObject.AddComponent<MonoKernel>();
            kernel.Setup(Lifecycle);
        }
    }
}
