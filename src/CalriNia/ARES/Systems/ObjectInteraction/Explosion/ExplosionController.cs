/*
 * Manages the explosion panel's lifecycle for the base UI controller. The parent transform arrives
 * through PassContentBody, InitializeGUI instantiates the profile's prefab under it, and
 * DestroyGui tears it down. Initialize and UpdateUI forward to the panel only while it exists, so
 * they do nothing before creation or after destruction.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class ExplosionController : BaseUiController, ICalriNiaExplosionGUIController, IPanelController
    {
        private ExplosionGUIProfile _GUIProfile;
        private BaseExplosionGUIPanel _explosionGUIPanel;
        /// <summary>
        /// Null until PassContentBody runs. If InitializeGUI runs first, Unity instantiates the
        /// panel at the scene root.
        /// </summary>
        private Transform _explosionGUIParent;

        private ExplosionGUIActions _explosionGUIActions;

        public ExplosionController(ExplosionGUIProfile GUIProfile, ExplosionGUIActions GUIActions) : base(GUIActions)
        {
            _GUIProfile = GUIProfile;
            _explosionGUIActions = GUIActions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            _explosionGUIPanel = Object.Instantiate(_GUIProfile.GUIPrefab, _explosionGUIParent);
            return InitializeGUI(_explosionGUIPanel.gameObject);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Unity's bool test is false for both a null and a destroyed panel. Clearing the field
            // before delegating makes later Initialize and UpdateUI calls do nothing.
            if (_explosionGUIPanel)
            {
                var panelObject = _explosionGUIPanel.gameObject;
                _explosionGUIPanel = null;
                return DestroyGui(panelObject, true);
            }
            return base.DestroyGui();
        }

        public void Initialize(Transform worldAnchor, ExplosionGUIActions actions, float[] explosionSteps, int factorSteps, List<DropDownItemContainer> explosionDirectionOptions)
        {
            if (_explosionGUIPanel)
            {
                // DestroyGui binds here to the base (GameObject, bool) overload. The panel calls
                // it from OnDestroy to tear down its detached slider.
                _explosionGUIPanel.Initialize(worldAnchor, DestroyGui, actions, explosionSteps, factorSteps, explosionDirectionOptions, OnListItemInstantiated);
            }
        }

        private void OnListItemInstantiated(object sender, ListItemInstantiatedEventArgs args)
        {
        }

        public void UpdateUI(ExplosionParamters paramters, bool canExplode)
        {
            if (_explosionGUIPanel)
            {
                _explosionGUIPanel.UpdateUI(paramters, canExplode);
            }
        }

        public void PassContentBody(Transform parent)
        {
            _explosionGUIParent = parent;
        }
    }
}
