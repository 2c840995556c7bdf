/*
 * Makes a set of checkbox buttons act as a radio group: when one is switched on, every other
 * member that is on gets switched off. Members come from the serialized list. When
 * getTogglesInChildren is set, Awake also adds the checkbox links found under this object, before
 * Start subscribes to each member.
 */
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.MRTK2App.UI.Toggle
{
    [AbsLog]
    public class MRTKToggleGroup : SerializedMonoBehaviour
    {
        [SerializeField, Tooltip("On - Will search children for toggles\nOff - Will not search children")] 
        private bool getTogglesInChildren = false;

        [SerializeField] private List<MrtkCheckboxButtonLink> _toggles = new List<MrtkCheckboxButtonLink>();

        private void Awake()
        {
            if (getTogglesInChildren)
            {
                // GetComponentsInChildren also returns a link on this object itself, and the links
                // it finds are added after any already in the list.
                foreach (var toggleComponent in transform.GetComponentsInChildren<MrtkCheckboxButtonLink>()) 
                            _toggles.Add(toggleComponent);
            }
        }
        
        void Start()
        {
            foreach (var toggle in _toggles)
            {
                // The lambda captures this iteration's toggle, so OnToggle knows which member
                // fired.
                toggle.OnButtonClick += (bool isToggled) => OnToggle(toggle, isToggled); //saving record for each unique one
            }
        }
        
        private void OnToggle(MrtkCheckboxButtonLink button, bool isToggled)
        {
            // Turning a member off leaves the others alone, so the group can end up with none on.
            if(!isToggled)
            {
                return;
            }
            foreach (var toggle in _toggles)
            {
                if (toggle != button) //don't toggle ourselves
                {
                    if (toggle is {IsToggled :true})
                    {
                        // The click lets the other button's own listeners react; setting IsToggled
                        // to false afterward leaves it off, whatever the click did to its state.
                        toggle.TriggerClick();
                        toggle.IsToggled = false;
                    }
                }
            }
        }
    }
}
