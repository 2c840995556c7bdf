// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (uGUI): base of uGUI components, with overridable life-cycle methods.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }

        public virtual bool IsActive() => isActiveAndEnabled;

        public bool IsDestroyed() => this == null;
    }
}
