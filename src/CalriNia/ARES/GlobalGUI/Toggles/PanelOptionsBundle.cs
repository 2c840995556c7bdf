/*
 * Shows or hides a panel group based on its direct children, recorded in Awake along with whether
 * the group started active.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class PanelOptionsBundle : CalriNiaGUIElement
    {
        private readonly List<GameObject> _children = new List<GameObject>();

        public bool initiallyActive { get; private set; }

        private void Awake()
        {
            initiallyActive = gameObject.activeSelf;

            _children.Clear();

            foreach (Transform child in transform)
            {
                _children.Add(child.gameObject);
            }
        }

        /// <summary>
        /// A group inactive at Awake never changes; otherwise it shows only if asked and at least
        /// one recorded child is itself active.
        /// </summary>
        public void SetActive(bool active)
        {
            if (!initiallyActive)
            {
                return;
            }

            gameObject.SetActive(active && _children.Any(child => child.activeSelf));
        }
    }
}
