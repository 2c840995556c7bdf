// Stand-in for Zenject's Zenject.ZenAutoInjecter: injects its game object (made at run time, outside the container) in Awake, from the container its source names.
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-9000)]
    public class ZenAutoInjecter : MonoBehaviour
    {
        public enum ContainerSources
        {
            FindFromHierarchy,
            SearchHierarchy,
            ProjectContext,
            SceneContext,
        }

        [SerializeField]
        ContainerSources _containerSource = ContainerSources.FindFromHierarchy;

        bool _hasInjected;

        public ContainerSources ContainerSource
        {
            get => _containerSource;
            set => _containerSource = value;
        }

        // Called when a container injects this object anyway (it was made through the container).
        [Inject]
        public void Construct()
        {
            _hasInjected = true;
        }

        public void Awake()
        {
            if (_hasInjected) return;
            _hasInjected = true;
            var container = LookupContainer();
            container?.InjectGameObject(gameObject);
        }

        DiContainer LookupContainer()
        {
            switch (_containerSource)
            {
                case ContainerSources.ProjectContext:
                    return ProjectContext.Instance.Container;
                case ContainerSources.SceneContext:
                    return SceneContext.ForScene(gameObject)?.Container;
            }
            var context = transform.parent != null ? transform.parent.GetComponentInParent<GameObjectContext>(true) : null;
            if (context != null && context.Container != null) return context.Container;
            return SceneContext.ForScene(gameObject)?.Container ?? ProjectContext.Instance.Container;
        }
    }
}
