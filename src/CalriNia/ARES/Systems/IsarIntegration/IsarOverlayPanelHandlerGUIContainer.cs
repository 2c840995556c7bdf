/*
 * Serializable inspector container that holds a controller type, limited to implementers of
 * IIsarOverlayPanelHandlerGUIController, and a panel profile. PassParametersToParentClassContainer
 * copies both into the base class's fields of the same names, which these fields hide.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [System.Serializable]
    public class IsarOverlayPanelHandlerGUIContainer : BaseCalnoDexGUIContainer
    {
        [Implements(typeof(IIsarOverlayPanelHandlerGUIController), TypeGrouping.None)]
        [SerializeField] private SystemType _GUIController = default;

        [SerializeField] private IsarOverlayPanelHandlerGUIProfile _GUIProfile = default;
        
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = this._GUIController;
            base._GUIProfile = this._GUIProfile;
        }

    }
}
