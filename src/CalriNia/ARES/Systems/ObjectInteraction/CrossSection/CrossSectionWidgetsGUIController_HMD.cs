/*
 * Builds and tears down the head-mounted cross-section widget menu. InitializeGUI finds the
 * scene's panel and widget mediator, spawns the menu prefab under the panel's anchor and passes it
 * to the base controller. That has to happen before InitializeContainers or CreateWidgetForMenu,
 * because both rely on the stored menu and mediator. InitializeContainers creates one widget per
 * profile container, registers each in the mediator's per-group map and then stacks the menu's
 * children vertically. DestroyGui clears those map entries before the menu object is destroyed.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionWidgetsGUIController_HMD : BaseUiController, ICalriNiaCrossSectionWidgetsGUIController
    {
        private CrossSectionWidgetsGUIProfile _guiProfile;
        private CrossSectionWidgetMenu _crossSectionWidgetMenu;
        private CrossSectionWidgetsGUIActions _actions;
        private CrossSectionWidgetMediator _crossSectionWidgetMediator;

        /// <summary>
        /// Uses Unity's object-to-bool conversion, so this is false both when no menu was spawned
        /// and after the menu object has been destroyed.
        /// </summary>
        public bool IsOpened => _crossSectionWidgetMenu;
        public CrossSectionWidgetMenu CrossSectionWidgetMenu => _crossSectionWidgetMenu;

        public CrossSectionWidgetsGUIController_HMD(CrossSectionWidgetsGUIProfile guiProfile, CrossSectionWidgetsGUIActions actions) : base(actions)
        {
            _guiProfile = guiProfile;
            _actions = actions;
        }

        public CrossSectionWidgetsGUIActions GetCrossSectionWidgetsGUIActions()
        {
            return _actions;
        }

        public CrossSectionWidgetsGUIProfile GetCrossSectionWidgetsGUIProfile()
        {
            return _guiProfile;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // Both lookups take the first active instance in the scene. Without a panel, the
            // anchor call below fails and the menu cannot open.
            CrossSectionPanelGUIElement panel = Object.FindObjectOfType<CrossSectionPanelGUIElement>();
            _crossSectionWidgetMediator = Object.FindObjectOfType<CrossSectionWidgetMediator>();
            Transform spawnAnchor = panel.GetWidgetSpawnAnchor();
            _crossSectionWidgetMenu = Object.Instantiate(_guiProfile.CrossSectionWidgetMenuPrefab, spawnAnchor);
            // Resets the offset so the menu sits exactly on the anchor, whatever position the
            // prefab was saved with.
            _crossSectionWidgetMenu.transform.localPosition = Vector3.zero;
            return base.InitializeGUI(_crossSectionWidgetMenu.gameObject);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_crossSectionWidgetMenu)
            {
                EmptyWidgetsMap();
                GameObject buffer = _crossSectionWidgetMenu.gameObject;
                // Cleared before the base destroy so that IsOpened reports false once teardown
                // starts.
                _crossSectionWidgetMenu = null;
                return base.DestroyGui(buffer, true);
            }

            return base.DestroyGui();
        }

        private void EmptyWidgetsMap()
        {
            // Clears the per-group entries so the mediator keeps no references to widgets that are
            // destroyed along with the menu.
            _crossSectionWidgetMediator.SpawnedWidgetsInMenu[CrossSectionGroupType.BoxGroup] = null;
            _crossSectionWidgetMediator.SpawnedWidgetsInMenu[CrossSectionGroupType.SphereGroup] = null;
            _crossSectionWidgetMediator.SpawnedWidgetsInMenu[CrossSectionGroupType.PlaneGroup] = null;
        }

        public void InitializeContainers(Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> containers)
        {
            // Nothing is created unless the menu has been spawned.
            if (_crossSectionWidgetMenu.IsNull()) return;

            foreach (WidgetPrefabTypeContainer container in _guiProfile.WidgetPrefabTypeContainers)
            {
                // The mediator maps each profile container to the cross-section type whose widget
                // is then built.
                CrossSectionType type = _crossSectionWidgetMediator.SelectWidgetTypeToCreate(container);
                CreateWidgetForMenu(type);
            }

            float start = _guiProfile.StartDistance;
            float distance = _guiProfile.Distance;
            int i = 0;
            // Every direct child of the menu moves up by start + distance * index, added to its
            // current y. With start 0.1 and distance 0.2, the first three children get +0.1, +0.3
            // and +0.5.
            foreach (Transform child in _crossSectionWidgetMenu.transform)
            {
                float position = start + distance * i;
                Vector3 buffer = child.localPosition;
                buffer = new Vector3(buffer.x, buffer.y + position, buffer.z);
                child.localPosition = buffer;
                i++;
            }
        }

        public List<WidgetPrefabTypeContainer> GetWidgetPrefabTypeContainerList()
        {
            return _guiProfile.WidgetPrefabTypeContainers;
        }

        public CrossSectionWidget CreateWidgetForMenu(CrossSectionType groupType)
        {
            var setupContainer = _crossSectionWidgetMediator.GetSetupContainer(groupType);
            WidgetPrefabTypeContainer widgetPrefabTypeContainer = _crossSectionWidgetMediator.GetWidgetPrefabTypeContainer(groupType);
            CrossSectionWidget widget = _crossSectionWidgetMenu.CreateWidgetInMenu(widgetPrefabTypeContainer.Widget, groupType, setupContainer, _actions, AppWorldTransform, false);
            // Each widget also goes through the base initialization, as the menu itself does.
            InitializeGUI(widget.gameObject);
            // Keyed by the group the widget reports, not by the type passed in, so a later widget
            // of the same group replaces the earlier entry.
            _crossSectionWidgetMediator.SpawnedWidgetsInMenu[widget.GroupType] = widget;
            return widget;
        }

        public Transform GetWidgetMenuParent(CrossSectionGroupType widgetGroup)
        {
            return _crossSectionWidgetMenu.GetWidgetMenuParent(widgetGroup);
        }
    }
}
