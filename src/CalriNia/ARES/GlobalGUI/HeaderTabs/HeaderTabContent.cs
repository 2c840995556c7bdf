using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    /// <summary>
    /// Holds relevant information about a header tab
    /// </summary>
    [Serializable]
    public class HeaderTabContent
    {
        // --- Common ---
        [SerializeField] private bool _isActive = true;
        public Texture2D Icon;
        public LocalizedString LabelText2;
        /// <summary>
        /// Unity does not serialize delegates. It stays null until code assigns it, and selecting
        /// the tab then does nothing.
        /// </summary>
        public Action TabAction;

        //-------------------Methods---------------------
        public void OnTabSelected()
        {
            TabAction?.Invoke();
        }

        // --- Properties ---
        /// <summary>
        /// Whether or not header tab is interactable
        /// </summary>
        public bool IsActive
        {
            // True by default. Headers read it when tabs are built or moved through.
            get => _isActive;
            set => _isActive = value;
        }
    }
}
