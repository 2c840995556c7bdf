/*
 * ScriptableObject asset, created from the CalriNia menu, that holds the panel reference. The
 * depth-buffer controller reads it through the overridden Panel property.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay Depth Buffer Handler GUI Profile", fileName = "IsarOverlayDepthBufferHandlerGUIProfile", order = 9)]
    public class IsarOverlayDepthBufferHandlerGUIProfile : IsarOverlayPanelHandlerGUIProfile
    {
        [SerializeField]
        private IsarOverlayPanel _panel;
        public override IsarOverlayPanel Panel => _panel;
    }
}
