using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// The window and tab button prefabs that the Torvira overlay controller uses.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Torvira Integration/Torvira Overlay Window Handler GUI Profile", fileName = "TorviraOverlayWindowHandlerGUIProfile", order = 9)]
    public class TorviraOverlayWindowHandlerGUIProfile : BaseCalnoDexGUIProfile
    {
        [SerializeField] private TorviraOverlayWindow _window;

        [SerializeField] private TorviraOverlayWindowTabButton _tabButton;

        public TorviraOverlayWindow Window => _window;
        public TorviraOverlayWindowTabButton TabButton => _tabButton;
    }
}
