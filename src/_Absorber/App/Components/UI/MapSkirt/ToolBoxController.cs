/*
 * Holds the state of a panel menu: the current panel, a slash-joined path of menu names, and floor
 * and door flags. Raising or lowering the floor shows or hides the panel buttons. Start matches
 * the panels grid's cell width to another grid, and BackScrollingCallBack swaps in a new panel and
 * path and re-lays out that grid.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Runtime.CompilerServices;
using Microsoft.MixedReality.Toolkit.Input;

namespace _Absorber.App.Components.UI.MapSkirt
{
    [Obsolete]
    public class ToolBoxController : MonoBehaviour
    {
        public GameObject CurrentPanel;

        public string MenuTreePath;
        public bool HideBackPanel;

        public GameObject PanelButtonsParent;

        public GameObject BackButton;
        public GameObject ScrollUpButton;
        public GameObject PageText;
        public GameObject ScrollDownButton;


        private bool m_isFloorUp;

        /// <summary>
        /// Setting the flag also activates or deactivates PanelButtonsParent, so that reference
        /// must be assigned before the setter is used.
        /// </summary>
        public bool IsFloorUp
        {
            get => m_isFloorUp;
            set
            {
                PanelButtonsParent.SetActive(value);
                m_isFloorUp = value;
            }
        }

        public bool IsDoorOpen
        {
            get;
            set;
        }


        public GridObjectCollection MyObjectCollection;
        public GridObjectCollection PanelsParent;

        private string m_newPath;
        private GameObject m_newGameObject;
        private bool m_isBack;

        private void Start()
        {
            PanelsParent.CellWidth = MyObjectCollection.CellWidth;

        }



        /// <summary>
        /// Returns only direct children, in sibling order; grandchildren are not included.
        /// </summary>
        public static Transform[] GetTopLevelChildren(Transform Parent)
        {
            Transform[] NewChildSet = new Transform[Parent.childCount];
            for (int x = 0; x < Parent.childCount; x++)
            {
                NewChildSet[x] = Parent.GetChild(x);
            }
            return NewChildSet;
        }

        /// <summary>
        /// CurrentPanel must be set, since it is hidden first; the path is cleared so
        /// UpdateTreePath starts it over with newPath alone.
        /// </summary>
        public void BackScrollingCallBack(string newPath, GameObject gameObject)
        {
            CurrentPanel.SetActive(false);
            MenuTreePath = "";
            UpdateTreePath(newPath, gameObject);
            UpdateCollection();
        }

        private void ClearTreePath()
        {
            MenuTreePath = "";
            CurrentPanel = null;
        }

        /// <summary>
        /// Appends with a slash separator, e.g. "Tools" plus "Sub" gives "Tools/Sub"; on an empty
        /// path a null name leaves it empty.
        /// </summary>
        private void UpdateTreePath(string add, GameObject panel)
        {

            if (MenuTreePath.Length > 0)
            {
                MenuTreePath += "/" + add;
            }
            else
            {
                MenuTreePath = add ?? "";
            }

            CurrentPanel = panel;
        }



        private void UpdateCollection()
        {
            PanelsParent.UpdateCollection();
        }


        public void CurrentPanelScrollText(string text)
        {
            PageText.GetComponent<ButtonConfigHelper>().MainLabelText = text;
        }
    }
}
