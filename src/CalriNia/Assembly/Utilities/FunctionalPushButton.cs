/*
 * Relays clicks of the required MRTK Interactable through a static Pushed event that carries the
 * button, so a single subscriber hears every button. Handlers can then call TryGetManagingAssembly
 * to find the AssemblyImportData of the nearest AssemblyRoot above the button.
 */
using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;
using CalriNia.Assembly.Core;

namespace CalriNia.Assembly.Utilities
{
    [RequireComponent(typeof(Interactable))]
    [SelectionBase]
    public class FunctionalPushButton : MonoBehaviour
    {
        private Interactable _interactable;

        public static event Action<FunctionalPushButton> Pushed;

        private void Awake()
        {
            _interactable = GetComponent<Interactable>();

            _interactable.OnClick.AddListener(Interactable_OnClick);
        }

        private void Interactable_OnClick()
        {
            Pushed?.Invoke(this);
        }

        /// <summary>
        /// Fails and logs an error when no parent AssemblyRoot exists or it holds no import data
        /// yet.
        /// </summary>
        internal bool TryGetManagingAssembly(out AssemblyImportData managingAssembly)
        {
            managingAssembly = null;
            var assemblyRoot = GetComponentInParent<AssemblyRoot>();

            if (assemblyRoot != null && assemblyRoot.AssemblyImportData != null)
                managingAssembly = assemblyRoot.AssemblyImportData;
            else
                Debug.LogError($"Could not determine the Assembly Root of this Push Button..", this.gameObject);

            return managingAssembly != null;
        }

        /// <summary>
        /// Removes the click listener added in Awake.
        /// </summary>
        private void OnDestroy()
        {
            _interactable.OnClick.RemoveListener(Interactable_OnClick);
        }
    }
}
