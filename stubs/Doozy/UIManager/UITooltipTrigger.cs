// Stand-in for Doozy UI Manager's Doozy.Runtime.UIManager.Triggers.UITooltipTrigger: the tooltip texts and show/hide options of a control; no drawing.
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Runtime.UIManager.Triggers
{
    public class UITooltipTrigger : MonoBehaviour
    {
        public List<string> Texts = new List<string> { string.Empty };
        public bool HideOnPointerClick = true;
        public bool ShowOnPointerEnter = true;
        public bool HideOnPointerExit = true;

        public bool IsShowing { get; private set; }

        public void Show() => IsShowing = true;

        public void Hide() => IsShowing = false;
    }
}
