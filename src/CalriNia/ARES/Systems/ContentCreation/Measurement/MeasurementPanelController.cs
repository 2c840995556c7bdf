/*
 * Controls the measurement panel's GUI element. It instantiates the profile's panel prefab under
 * the parent given by PassContentBody, then passes the actions and profile to it, and it destroys
 * the element on request. Every other public method forwards to the panel and does nothing while
 * no panel exists. PassContentBody should therefore run before InitializeGUI, or the panel is
 * created with no parent.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementPanelController : BaseUiController, IMeasurementPanelGUIController
    {
        public MeasurementPanelGUIProfile GUIProfile { get => _guiProfile; set => _guiProfile = value; }
        public MeasurementGUIActions Actions { get => _actions; set => _actions = value; }

        private MeasurementPanelGUIElement _guiPanel;
        private MeasurementPanelGUIProfile _guiProfile;
        private MeasurementGUIActions _actions;

        private Transform _guiParent;

        public MeasurementPanelController(
            MeasurementPanelGUIProfile guiProfile, MeasurementGUIActions actions) :
            base(actions)
        {
            _guiProfile = guiProfile;
            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // The prefab is cast with as, so a prefab of another type yields null here.
            _guiPanel = Object.Instantiate(
                _guiProfile.PanelGUIPrefab as MeasurementPanelGUIElement, _guiParent);
            
            _guiPanel.Initialize(_actions, _guiProfile);
            _guiPanel.InitializeHeader(_actions);
            
            return base.InitializeGUI(_guiPanel.gameObject);
        }

        /// <summary>
        /// Clears _guiPanel before destroying, so the guarded methods treat the panel as gone right
        /// away. Returns null when no panel exists.
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_guiPanel)
            {
                var gui = _guiPanel.gameObject;
                _guiPanel = null;
                return DestroyGui(gui, true);
            }
            return null;
        }

        /// <summary>
        /// Stores the parent only; a panel already created is not moved.
        /// </summary>
        public void PassContentBody(Transform parent)
        {
            _guiParent = parent;
        }

        public void UpdateMeasurement(MeasurementUpdateArgs args)
        {
            if (_guiPanel)
            {
                _guiPanel.UpdateMeasurements(args);
            }
        }

        public void SetMeasurementActiveState(bool value)
        {
            if (_guiPanel)
            {
                _guiPanel.SetMeasurementActiveStateToToggle(value);
            }
        }

        public void SetHeaderDefaultTab(int i)
        {
            if (!_guiPanel)
                return;

            _guiPanel.SetHeaderDefaultTab(i);
        }
        
        public void UpdateHeaderLocaID()
        {
            if (!_guiPanel)
                return;

            _guiPanel.UpdateHeaderLocaIDs();
        }

        public void EnableHeader(bool value)
        {
            if (_guiPanel)
                _guiPanel.EnableHeader(value);
        }

        public void UpdateUnitsSystem(FloatUtilities.System system)
        {
            if (_guiPanel)
            {
                _guiPanel.UpdateUnitsSystem(system);
            }
        }

    }
}
