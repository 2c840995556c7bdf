/*
 * Relays this object's OnEnable, OnDisable and Start callbacks to whatever delegates are assigned;
 * an unassigned delegate makes that callback do nothing.
 */
using UnityEngine;

namespace UtilityBox
{
    public class ActiveStateListener : MonoBehaviour
    {
        public System.Action OnEnabled;
        public System.Action OnDisabled;
        public System.Action OnStarted;

        void OnEnable()
        {
            if (OnEnabled != null)OnEnabled();
            
        }

        void OnDisable()
        {
            if (OnDisabled != null)OnDisabled();
        }

        void Start()
        {
            if (OnStarted != null)OnStarted();
        }
    }
}
