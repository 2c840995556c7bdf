// Stand-in for Zenject's Zenject.Context: a game object holding installers and the container they fill; runs them, injects its objects, then drives IInitializable/ITickable/IDisposable.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class Context : MonoBehaviour
    {
        [SerializeField]
        List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();

        [SerializeField]
        List<MonoInstaller> _installerPrefabs = new List<MonoInstaller>();

        [SerializeField]
        List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        readonly List<InstallerBase> _normalInstallers = new List<InstallerBase>();

        public abstract DiContainer Container { get; }

        public IEnumerable<MonoInstaller> Installers
        {
            get => _monoInstallers;
            set
            {
                _monoInstallers.Clear();
                _monoInstallers.AddRange(value);
            }
        }

        public IEnumerable<MonoInstaller> InstallerPrefabs
        {
            get => _installerPrefabs;
            set
            {
                _installerPrefabs.Clear();
                _installerPrefabs.AddRange(value);
            }
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get => _scriptableObjectInstallers;
            set
            {
                _scriptableObjectInstallers.Clear();
                _scriptableObjectInstallers.AddRange(value);
            }
        }

        public List<InstallerBase> NormalInstallers => _normalInstallers;

        public LifecycleManager Lifecycle { get; private set; }

        public void AddNormalInstaller(InstallerBase installer) => _normalInstallers.Add(installer);

        /// <summary>Binds the context itself, then runs every installer (plain, scene, prefab, asset) in that order.</summary>
        protected void InstallInstallers(DiContainer container)
        {
            container.BindInstance(this);
            container.Bind(GetType()).FromInstance(this);
            Lifecycle = new LifecycleManager(container);
            container.BindInstance(Lifecycle);

            foreach (var installer in _normalInstallers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in _monoInstallers.Where(i => i != null))
            {
                container.Inject(installer);
                if (installer.IsEnabled) installer.InstallBindings();
            }
            foreach (var prefab in _installerPrefabs.Where(i => i != null))
            {
                var installer = container.InstantiatePrefabForComponent<MonoInstaller>(prefab, transform);
                installer.InstallBindings();
            }
            foreach (var installer in _scriptableObjectInstallers.Where(i => i != null))
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
        }
    }
}
