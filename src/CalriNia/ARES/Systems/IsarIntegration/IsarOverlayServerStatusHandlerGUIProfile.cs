/*
 * Asset, created from the editor's Create menu, that holds the server status panel prefab and
 * returns it as Panel for the base controller to instantiate.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(
        fileName = "IsarOverlayServerStatusHandlerGUIProfile",
        menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay ServerStatus Handler GUI Profile",
        order = 9
    )]
    public class IsarOverlayServerStatusHandlerGUIProfile : IsarOverlayPanelHandlerGUIProfile
    {
        [SerializeField] private IsarOverlayPanel _panel = default;
        
        public override IsarOverlayPanel Panel => _panel;
    }
}
