/*
 * Builds and refreshes the collision tools panel. The controller instantiates the profile's prefab
 * under the parent given by PassContentBody, hands the panel the action set it was built with, and
 * forwards state updates to it. PassContentBody has to run before InitializeGUI, because the
 * parent is read only when the prefab is instantiated.
 */
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.CollisionTools
{
    /// <summary>
    /// Carries the callback the panel raises when a collision visual type is chosen, with a flag
    /// telling whether the choice targets the hand mesh.
    /// </summary>
    public class CollisionToolPanelGUIActions : CalriNiaGUIActions
    {
        public System.Action<CollisionVisualType, bool> SetCollisionMode;
    }
    public class CollisionToolsPanelGUIController : BaseUiController, ICollisionToolsPanelGUIController
    {
        private readonly CollisionToolsPanelGUIProfile _GUIProfile;
        private readonly CollisionToolPanelGUIActions _actions;

        private Transform _panelParent;
        private HandCollisionPanelGUIElement _panel;

        public CollisionToolsPanelGUIController(CollisionToolsPanelGUIProfile gUIProfile, CollisionToolPanelGUIActions actions) : base(actions)
        {
            _GUIProfile = gUIProfile;
            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            _panel = GameObject.Instantiate(_GUIProfile.GUIPrefab, _panelParent);
            _panel.Initialize(_actions);
            return base.InitializeGUI(_panel.gameObject);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Unity's object test is false for a destroyed panel too, so that case falls back to
            // the base teardown with no object.
            if (_panel)
            {
                return base.DestroyGui(_panel.gameObject, true);
            }

            return base.DestroyGui();
        }

        public void UpdateGuiStates(CollisionVisualType currentCollisionType, bool isHandMesh)
        {
            // Calls made before the panel exists, or after it is destroyed, are ignored.
            if (_panel)
            {
                _panel.UpdateGUI(currentCollisionType, isHandMesh);
            }
        }

        public void PassContentBody(Transform parent)
        {
            _panelParent = parent;
        }
    }
}
