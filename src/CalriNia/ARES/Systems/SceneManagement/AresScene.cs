/*
 * Holds at most one active space and the scene's list of menu entries, with Reset tearing down the
 * space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresScene : MonoBehaviour
    {
        private AresSpace _activeSpace;

        public AresSpace ActiveSpace => _activeSpace;

        public bool IsDirty { get; set; }

        public readonly List<MenuData> Menus = new List<MenuData>();

        public void AddSpace(AresSpace aresSpace)
        {
            aresSpace.Scene = this;
            // Replaces any earlier active space without resetting or destroying it.
            _activeSpace = aresSpace;
        }

        public void UpdateMenus(List<MenuData> menus)
        {
            Menus.Clear();
            // The list is replaced in place, so holders of the readonly Menus reference see the
            // new contents.
            Menus.AddRange(menus);
        }

        public void Reset()
        {
            if (_activeSpace != null)
            {
                // The space clears its own state before its GameObject is destroyed immediately.
                _activeSpace.Reset();
                DestroyImmediate(_activeSpace.gameObject);
            }
            // Cleared even when no space was set.
            _activeSpace = null;
        }
    }
}
