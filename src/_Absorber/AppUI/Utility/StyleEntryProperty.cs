/*
 * Holds one StyleEntry class on a target element. Assigning a new entry removes the previous class
 * before adding the new one, and assigning null only removes it.
 */
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Utility
{
    public class StyleEntryProperty
    {
        private readonly VisualElement _target;

        private StyleEntry _styleEntry;

        public StyleEntry StyleEntry
        {
            get => _styleEntry;
            set
            {
                if (_styleEntry != null) _target.RemoveClass(_styleEntry);

                _styleEntry = value;

                if (_styleEntry != null) _target.AddClass(_styleEntry);
            }
        }

        public StyleEntryProperty(VisualElement target) { _target = target; }
    }
}
