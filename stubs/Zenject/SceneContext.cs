// Stand-in for Zenject's Zenject.SceneContext: runs the scene's installers in Awake (first of the scene's scripts), injects every MonoBehaviour of its scene, resolves NonLazy bindings and starts the life cycle.
// As in Unity (execution order -9999), the other scripts of the scene get their [Inject] members before their Awake when the
// scene is built with them inactive and the SceneContext's object is activated first; objects added to the scene while it is
// still loading are injected when the load ends.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        public static Action<DiContainer> ExtraBindingsInstallMethod;

        [SerializeField]
        bool _autoRun = true;

        [SerializeField]
        bool _parentNewObjectsUnderSceneContext;

        DiContainer _container;

        public event Action PreInstall;
        public event Action PostInstall;
        public event Action PreResolve;
        public event Action PostResolve;

        public override DiContainer Container => _container;

        public bool HasInstalled { get; private set; }
        public bool HasResolved { get; private set; }
        public bool IsValidating => false;

        public bool AutoRun
        {
            get => _autoRun;
            set => _autoRun = value;
        }

        public bool ParentNewObjectsUnderSceneContext
        {
            get => _parentNewObjectsUnderSceneContext;
            set => _parentNewObjectsUnderSceneContext = value;
        }

        public void Awake()
        {
            if (_autoRun) Run();
        }

        public void Run()
        {
            Install();
            Resolve();
        }

        /// <summary>Makes the scene container (child of the project container) and runs the installers.</summary>
        public void Install()
        {
            if (HasInstalled) return;
            HasInstalled = true;
            _container = new DiContainer(ProjectContext.Instance.Container);
            if (_parentNewObjectsUnderSceneContext) _container.DefaultParent = transform;
            _container.IsInstalling = true;
            PreInstall?.Invoke();
            ExtraBindingsInstallMethod?.Invoke(_container);
            InstallInstallers(_container);
            PostInstall?.Invoke();
            _container.IsInstalling = false;
        }

        /// <summary>Injects the scene's MonoBehaviours (before their Awake where they have not woken yet), resolves the roots, then starts the kernel.</summary>
        public void Resolve()
        {
            if (HasResolved) return;
            HasResolved = true;
            PreResolve?.Invoke();
            foreach (var behaviour in GetInjectableMonoBehaviours())
            {
                _container.Inject(behaviour);
            }
            _container.ResolveRoots();
            var kernel = gameObject.AddComponent<MonoKernel>();
            kernel.Setup(Lifecycle);
            SceneManager.sceneLoaded += OnSceneLoaded;
            PostResolve?.Invoke();
        }

        // Objects made after this context while its scene was loading get injected once the load is over.
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (this == null || scene != gameObject.scene) return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            foreach (var behaviour in GetInjectableMonoBehaviours())
            {
                _container.Inject(behaviour);
            }
        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        IEnumerable<MonoBehaviour> GetInjectableMonoBehaviours()
        {
            foreach (var root in gameObject.scene.GetRootGameObjects())
            {
                foreach (var behaviour in DiContainer.InjectableMonoBehaviours(root))
                {
                    if (behaviour is SceneContext || behaviour is MonoInstallerBase) continue;
                    yield return behaviour;
                }
            }
        }

        /// <summary>The scene context of the scene the game object is in, if any.</summary>
        public static SceneContext ForScene(GameObject gameObject)
        {
            var scene = gameObject.scene;
            return FindObjectsOfType<SceneContext>(true).FirstOrDefault(c => c.gameObject.scene == scene && c.HasInstalled)
                   ?? FindObjectsOfType<SceneContext>(true).FirstOrDefault(c => c.HasInstalled);
        }
    }
}
