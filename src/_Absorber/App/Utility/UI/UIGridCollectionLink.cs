/*
 * Meets IGridCollection for a Unity LayoutGroup. UpdateCollection only enables the group, which is
 * fetched on first use. Column is a plain stored value that nothing here reads.
 */
using _Absorber.App.Visual.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using IGridCollection = _Absorber.App.Visual.Abstractions.IGridCollection;

namespace _Absorber.App.Utility.UI
{
    [RequireComponent(typeof(LayoutGroup))]
    public class UIGridCollectionLink : MonoBehaviour,
        IGridCollection
    {
        private LayoutGroup _layoutGroup;

        private LayoutGroup LayoutGroup
        {
            get { return _layoutGroup ??= GetComponent<LayoutGroup>(); }
        }

        public void UpdateCollection()
        {
            LayoutGroup.enabled = true;
        }

        public int Column { get; set; }
    }
}
