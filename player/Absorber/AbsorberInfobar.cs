using _Absorber.AppUI.Components.Composite.MainView.Infobar.Controllers;
using _Absorber.AppUI.Components.Feedbacks.Label.Coordinates;
using _Absorber.AppUI.Components.Feedbacks.Label.Viewport;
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
            var bar = AbsorberUIClientScene.Linked(new VisualElement { name = "Infobar" }, new InfobarController());
            bar.Add(AbsorberUIClientScene.Linked(new CoordinatesFeedback(), new InfobarCoordinateController()));
            bar.Add(AbsorberUIClientScene.Linked(new ViewportFeedback(), new InfobarViewportController()));
            return bar;
        }
    }
}
