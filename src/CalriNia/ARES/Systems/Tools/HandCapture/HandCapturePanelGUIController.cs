/*
 * Creates and tears down the view of the hand-capture panel. The panel host calls PassContentBody
 * with a parent transform. InitializeGUI then instantiates the profile's prefab under it and
 * passes the element this controller and the actions object received in the constructor.
 * DestroyGui releases the element through the base class.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCapturePanelGUIController : BaseUiController, IPanelController
    {
        private Transform _contentParent;

        private readonly HandCapturePanelGUIProfile _panelGuiProfile;

        private HandCapturePanelGUIElement _panelGuiElement;

        private readonly HandCapturePanelGUIActions _guiActions;

        private GameObject _rootGameObject;

        public HandCapturePanelGUIController(HandCapturePanelGUIProfile guiProfile, HandCapturePanelGUIActions guiActions) : base(guiActions)
        {
            _panelGuiProfile = guiProfile;
            _guiActions = guiActions;
        }

        public void PassContentBody(Transform parent)
        {
            _contentParent = parent;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // If PassContentBody has not been called, _contentParent is null and Unity creates the
            // prefab without a parent.
            _panelGuiElement = Object.Instantiate(_panelGuiProfile.prefab, _contentParent);
            _panelGuiElement.Initialize(this, _guiActions);

            return _panelGuiElement;
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_panelGuiElement)
            {
                var element = _panelGuiElement.gameObject;
                // The field is cleared before the element is destroyed, so a second DestroyGui
                // call returns null instead of touching the destroyed object.
                _panelGuiElement = null;
                return base.DestroyGui(element, true);
            }

            return null;
        }
    }
}
