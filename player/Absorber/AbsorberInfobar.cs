using _Absorber.AppUI.Components.Composite.MainView.Infobar.Controllers;
using _Absorber.AppUI.Components.Feedbacks.Label.Coordinates;
using _Absorber.AppUI.Components.Feedbacks.Label.Viewport;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace Absorber.Player
{
    /// <summary>
    /// The main view's info bar of UIClientScene (its UXML is not in the repo): InfobarController on the bar, with the
    /// pointer's coordinates (InfobarCoordinateController) and the viewport's camera height and zoom (InfobarViewportController).
    /// </summary>
    public static class AbsorberInfobar
    {
        public static VisualElement Build()
        {
            var bar = new VisualElement { name = "Infobar" };
            new InfobarController().Initialize(bar);
            var coordinates = new CoordinatesFeedback();
            new InfobarCoordinateController().Initialize(coordinates);
            var viewport = new ViewportFeedback();
            new InfobarViewportController().Initialize(viewport);
            bar.Add(coordinates);
            bar.Add(viewport);
            return bar;
        }
    }
}
