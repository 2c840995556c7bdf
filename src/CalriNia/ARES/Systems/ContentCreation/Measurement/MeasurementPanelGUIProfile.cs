/*
 * Editor asset that names the measurement panel prefab, exposed to the base panel profile as
 * PanelGUIPrefab.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Content Creation/Measurement GUI Profile", fileName = "MeasurementGUIProfile", order = 9)]
    public class MeasurementPanelGUIProfile : BasePanelGUIProfile
    {
        [SerializeField]
        public MeasurementPanelGUIElement _panel;

        public override BasePanelGUIElement PanelGUIPrefab => _panel;
    }
}
