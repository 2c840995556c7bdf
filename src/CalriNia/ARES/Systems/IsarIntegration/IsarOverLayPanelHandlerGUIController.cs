/*
 * Abstract base for overlay panel controllers that builds a panel from its profile and tears it
 * down again. InitializeGUI instantiates the profile's panel prefab under the transform set by
 * PassOverlayParentTransform, lets the subclass create its objects, hands the panel's GameObject
 * to the base InitializeGUI overload, and only then calls InitializePanel.
 * PassOverlayParentTransform must therefore run before initialization, otherwise the parent is
 * still its default.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public abstract class IsarOverLayPanelHandlerGUIController : BaseUiController, IIsarOverlayPanelHandlerGUIController
    {
        protected IsarOverlayPanel Panel => _panel;
        
        private readonly IsarOverlayPanelHandlerGUIProfile _profile = default;
        private Transform _panelGUIParent = default;
        private IsarOverlayPanel _panel = default;
        
        private readonly IsarOverlayPanelHandlerActions _panelActions;

        protected IsarOverLayPanelHandlerGUIController(
            IsarOverlayPanelHandlerGUIProfile profile,
            IsarOverlayPanelHandlerActions actions) : base(actions)
        {
            _profile = profile;
            _panelActions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            _panel = UnityEngine.Object.Instantiate(_profile.Panel, _panelGUIParent);
            CreatePanelObjects();
            
            var guiPanel = InitializeGUI(_panel.gameObject);
            InitializePanel();
            return guiPanel;
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Returns null when no panel was created or it was already destroyed, because Unity's
            // boolean check on the object is false in both cases.
            if (!_panel)
            {
                return null;
            }
            
            return DestroyGui(_panel.gameObject, true);
        }
        
        protected abstract void InitializePanel();
        protected abstract void CreatePanelObjects();

        public void PassOverlayParentTransform(Transform transform)
        {
            _panelGUIParent = transform;
        }
    }
}
