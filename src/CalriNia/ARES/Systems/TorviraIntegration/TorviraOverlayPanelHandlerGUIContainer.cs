using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// Serializable container that lets the editor choose a controller type and profile for a
    /// Torvira overlay tab.
    /// </summary>
    [System.Serializable]
    public class TorviraOverlayPanelHandlerGUIContainer : BaseCalnoDexGUIContainer
    {
        [Implements(typeof(ITorviraOverlayPanelHandlerGUIController), TypeGrouping.None)]
        [SerializeField] private SystemType _GUIController = default;

        [SerializeField] private BaseCalnoDexGUIProfile _GUIProfile = default;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = this._GUIController;
            base._GUIProfile = this._GUIProfile;
        }
    }
}
