/*
 * ScriptableObject asset, created from the CalriNia menu, that exposes the exit panel reference
 * through the overridden Panel property for the exit controller.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay Exit Handler GUI Profile", fileName = "IsarOverlayExitHandlerGUIProfile", order = 9)]
    public class IsarOverlayExitHandlerGUIProfile : IsarOverlayPanelHandlerGUIProfile
    {
        [SerializeField]
        private IsarOverlayPanel _panel;
        public override IsarOverlayPanel Panel => _panel;
    }
}
