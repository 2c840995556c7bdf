using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Utility.Events
{
    /// <summary>
    /// Reports when the menu it sits on is shown or hidden: OnSetActive when the GameObject becomes
    /// active, OnSetInactive when it becomes inactive.
    /// </summary>
    [DisallowMultipleComponent]
    public class GUIActivationStateReceiver : MonoBehaviour
    {
        public UnityEvent OnSetActive = new UnityEvent();
        public UnityEvent OnSetInactive = new UnityEvent();

        private void OnEnable()
        {
            OnSetActive.Invoke();
        }

        private void OnDisable()
        {
            OnSetInactive.Invoke();
        }
    }
}
