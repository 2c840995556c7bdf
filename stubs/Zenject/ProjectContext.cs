// Stand-in for Zenject's Zenject.ProjectContext: the application-wide root container (made on first use, from a Resources "ProjectContext" prefab if there is one), parent of every scene container.
using UnityEngine;

namespace Zenject
{
    public class ProjectContext : Context
    {
        public const string ProjectContextResourcePath = "ProjectContext";

        static ProjectContext _instance;

        DiContainer _container;

        public override DiContainer Container => _container;

        public static bool HasInstance => _instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null) InstantiateAndInitialize();
                return _instance;
            }
        }

        static void InstantiateAndInitialize()
        {
            var prefab = Resources.Load<GameObject>(ProjectContextResourcePath);
            GameObject go;
            // A prefab without a ProjectContext component falls back to a bare object here;
            // Zenject asserts and fails instead.
            if (prefab != null && prefab.GetComponent<ProjectContext>() != null)
            {
                var wasActive = prefab.activeSelf;
                prefab.SetActive(false);
                go = Object.Instantiate(prefab);
                prefab.SetActive(wasActive);
                go.name = "ProjectContext";
                _instance = go.GetComponent<ProjectContext>();
            }
            else
            {
                go = new GameObject("ProjectContext");
                go.SetActive(false);
                _instance = go.AddComponent<ProjectContext>();
            }
            DontDestroyOnLoad(go);
            _instance.Initialize();
            go.SetActive(true);
        }

        void Initialize()
        {
            _container = new DiContainer();
            _container.DefaultParent = transform;
            _container.IsInstalling = true;
            InstallInstallers(_container);
            _container.IsInstalling = false;
            _container.InjectGameObject(gameObject);
            _container.ResolveRoots();
            var kernel = gameObject.AddComponent<MonoKernel>();
            kernel.Setup(Lifecycle);
        }

        void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }
    }
}
