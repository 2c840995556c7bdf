/*
 * Switches a set of GameObjects active or inactive, and fires a UnityEvent, from one chosen
 * lifecycle callback, either immediately or after a delay. The callback choice is a single value,
 * unlike the flags in MethodInvocationBase, and it defaults to Awake because Awake is the enum's
 * first member.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UtilityBox
{
    public class ObjectStateChange : MonoBehaviour
    {
        private enum InvokeIn {Awake, OnEnable, Start, OnDisable}

        [SerializeField] private GameObject[] _targetObjects;
        [SerializeField] private ActiveState _toState = ActiveState.Deactivate;
        [SerializeField] private float _initialDelay;
        [SerializeField] private InvokeIn _invokeIn;
        [SerializeField] private UnityEvent _onEventCallback;

        void Awake()
        {
            if (IsInsideMethod(InvokeIn.Awake))
            {
                ProcessActiveState();
            }
        }

        void OnEnable()
        {
            if (IsInsideMethod(InvokeIn.OnEnable))
            {
                ProcessActiveState();
            }
        }

        void OnDisable()
        {
            if (IsInsideMethod(InvokeIn.OnDisable))
            {
                ProcessActiveState();
            }
        }

        private bool IsInsideMethod(InvokeIn invokeIn)
        {
            return _invokeIn == invokeIn;
        }

        void Start()
        {
            if ( _invokeIn == InvokeIn.Start)
            {
                ProcessActiveState();
            }

        }

        private void ProcessActiveState()
        {
            // A delay of exactly zero acts within the same call; any other value is handed to
            // MiscUtil.Invoke together with this component and the delay.
            if (_initialDelay == 0)
            {
                ChangeObjectActiveState();
            }
            else
            {
              MiscUtil.Invoke(this, ChangeObjectActiveState, _initialDelay);  
            }
        }

        private void ChangeObjectActiveState()
        {
            // The event fires before the early return, so it runs even when no target objects are
            // set.
            if (_onEventCallback != null) _onEventCallback.Invoke();
            if (_targetObjects == null || _targetObjects.Length == 0)  return;
            bool enable = _toState == ActiveState.Activate ? true:false;
            _targetObjects.SetEnabled(enable);
        }
    }
}
