/*
 * ScriptableObject asset that holds two context option groups in one place.
 */
using _Absorber.Infrastructure.UI.ContextMenu;
using UnityEngine;

namespace _Absorber.AppUI.Utility
{
    public class CompoundContextOptionGroup : ScriptableObject
    {
        public ContextOptionGroup groupA;
        public ContextOptionGroup groupB;
    }
}
