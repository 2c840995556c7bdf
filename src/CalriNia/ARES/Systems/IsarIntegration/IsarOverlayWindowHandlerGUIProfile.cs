/*
 * Asset profile that holds the overlay window and tab-button references for the Isar overlay GUI;
 * it is created from the editor asset menu and exposed read-only through two properties.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay Window Handler GUI Profile", fileName = "IsarOverlayWindowHandlerGUIProfile", order = 9)]
    public class IsarOverlayWindowHandlerGUIProfile : BaseCalnoDexGUIProfile
    {
        [SerializeField] private IsarOverlayWindow _window;

        [SerializeField] private IsarOverlayWindowTabButton _tabButton;

        public IsarOverlayWindow Window => _window;
        public IsarOverlayWindowTabButton TabButton => _tabButton;
    }
}
