/*
 * Switches a button between two child visuals, one shown for "on" and one for "off", and hands a
 * click callback to the CalriNiaAction component, which RequireComponent makes sure is on the same
 * GameObject.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using System;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI
{
    [RequireComponent(typeof(CalriNiaAction))]
    public class ARESColorSwitchableButton : MonoBehaviour
    {
        [SerializeField] private GameObject _stateOn = default;
        [SerializeField] private GameObject _stateOff = default;

        private CalriNiaAction _action = default;

        public void SetOn()
        {
            _stateOn.SetActive(true);
            _stateOff.SetActive(false);
        }

        public void SetOff()
        {
            _stateOff.SetActive(true);
            _stateOn.SetActive(false);
        }

        public void SetAction(Action action)
        {
            // The CalriNiaAction is looked up on the first call only, then reused from the cached
            // field.
            if (_action == null)
            {
                _action = GetComponent<CalriNiaAction>();
            }

            _action.SetAction(action);
        }

    }
}
