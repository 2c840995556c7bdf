/*
 * Adapts a Unity ScrollRect to the IGenericScroller interface: scroll changes are raised again as
 * ScrollValueChanged with the ScrollRect's normalized position, and SetVisibleState shows or hides
 * the ScrollRect's GameObject. The listener is added in OnEnable and removed in OnDisable, so no
 * events are passed on while the component is disabled.
 */
using _Absorber.App.Components.UI.Receiver.Abstract;
using _Absorber.Core.Extensions.Logging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Absorber.App.Utility.UI
{
    [AbsLog(false)]
    public class UIScrollerLink : MonoBehaviour, IGenericScroller
    {
        [SerializeField]
        private ScrollRect scrollRect;

        public event System.Action ScrollUp;

        public event System.Action ScrollDown;

        public event System.Action<Vector2> ScrollValueChanged;

        private void OnEnable()
        {
            // scrollRect must be assigned in the inspector. The same method is used for adding and
            // removing, so OnDisable detaches exactly this listener.
            scrollRect.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(Vector2 v)
        {
            ScrollValueChanged?.Invoke(v);
        }

        private void OnDisable()
        {
            scrollRect.onValueChanged.RemoveListener(OnValueChanged);
        }

        public void SetUpState(bool state)
        {
        }

        public void SetDownState(bool state)
        {
        }

        public void UpdateScrollBar(int maxItems, int viewSize, int currentPosition)
        {
        }
        
        public void SetVisibleState(bool isVisible) => scrollRect.gameObject.SetActive(isVisible);

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger>  _loggerLazy = new(() => ZLog.GetLogger<UIScrollerLink>());
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<UIScrollerLink>());
            }
        }
    }
}
