/*
 * Overlay GUI profile asset whose only addition is a serialized panel reference, returned through
 * the overridden Panel property.
 */
using UnityEngine;
using CalriNia.ARES.Systems.IsarIntegration;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "MinimalIsarOverlayHandlerGUIProfile", menuName = "CalriNia/ARES/Systems/Isar Integration/Minimal Isar Overlay Handler GUI Profile", order = 9)]
public class MinimalGuiProfile : IsarOverlayPanelHandlerGUIProfile
{
    [SerializeField] private IsarOverlayPanel _panel;
    public override IsarOverlayPanel Panel => _panel;
}
