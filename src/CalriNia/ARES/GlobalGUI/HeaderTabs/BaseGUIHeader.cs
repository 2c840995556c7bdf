/*
 * Abstract base for header components. It holds the header profile whose tab list subclasses
 * render into Content, and it declares the initialize, refresh and select-tab operations that each
 * header style implements.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    public abstract class BaseGUIHeader : CalriNiaGUIElement, ICalriNiaGUIHeader
    {
        [SerializeField] protected ARESHeaderProfile _headerProfile;
        public RectTransform Content;

        public ARESHeaderProfile HeaderProfile
        {
            get => _headerProfile;
            set => _headerProfile = value;
        }

        public abstract void Initialize();
        public abstract void UpdateHeader();

        /// <summary>
        /// Setting the header tabs to selected and normal state
        /// </summary>
        public abstract void SetTabSelected(int index, bool invokeTabAction = false);
    }
}
