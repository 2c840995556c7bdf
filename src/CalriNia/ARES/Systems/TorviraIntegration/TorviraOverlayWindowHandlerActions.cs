using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// Callbacks from the Torvira overlay window to its handler.
    /// </summary>
    public class TorviraOverlayWindowHandlerActions : CalriNiaGUIActions
    {
        public System.Action<TorviraOverlayTabType> ChangeTab;
        public System.Action<Transform> OnPanelParentDetermination;
        public System.Action<int> OnLanguageChanged;
    }
}
