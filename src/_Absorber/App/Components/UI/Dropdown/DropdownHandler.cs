/*
 * Extends the TextMeshPro dropdown with events. Select raises DropdownSelect after the base
 * behaviour, and CreateItem hooks the Unity Toggle and Doozy UIToggle of each created option to
 * report the option index. OptionSelected fires on every toggle change, on or off, without the
 * state; OnToggleOptionSelected also passes the state.
 */
using System;
using Doozy.Runtime.UIManager.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace _Absorber.App.Components.UI.Dropdown
{
    public class DropdownHandler : TMP_Dropdown
    {
        public UnityEvent DropdownSelect { get; } = new UnityEvent();
    
        public event Action<int> OptionSelected;
        public event Action<int, bool> OnToggleOptionSelected;
        
        public override void Select()
        {
            base.Select();
            DropdownSelect?.Invoke();
        }

        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            var dropdownItem = base.CreateItem(itemTemplate);
            var mainToggle = dropdownItem.GetComponentInChildren<Toggle>();
            if (mainToggle != null)
            {
                mainToggle.onValueChanged.AddListener(state =>
                {
                    // The index is the item's sibling index minus one, so one sibling is taken to
                    // come before the first option: an item at sibling index 3 reports 2.
                    OptionSelected?.Invoke(dropdownItem.transform.GetSiblingIndex() - 1);
                });
            }
            
            var doozyToggle = dropdownItem.GetComponentInChildren<UIToggle>();
            if (doozyToggle != null)
            {
                doozyToggle.OnValueChangedCallback?.AddListener((state) =>
                {
                   OnToggleOptionSelected?.Invoke(dropdownItem.transform.GetSiblingIndex() - 1, state);
                });
            }
            
            return dropdownItem;
        }
    }
}
