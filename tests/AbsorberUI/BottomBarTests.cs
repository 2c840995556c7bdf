using System.Linq;
using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Controllers.BottomBar;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.AppUI.UIBuilder.MainView.BottomBar;
using _Absorber.Core.Network.Primatives;
using Doozy.Runtime.Signals;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using MapRaycastResult = _Absorber.Infrastructure.Maps.Extensions.ActiveMapExtensions.MapRaycastResult;

namespace Tests.AbsorberUI
{
    // The bottom bar and the address search of 018's main view, built from their builder assets.
    [Collection(UiEngineCollection.Name)]
    public class BottomBarTests : UiEngineTest
    {
        [Fact]
        public void TheBottomBarShowsTheCursorLocationAndZoomFromTheDataStream()
        {
            var bar = Builder<BottomBarBuilder>();
            Children(bar, Builder<MapCoordinateBuilder>(new MapCoordinateController()), Builder<EspgLabelBuilder>());
            var root = bar.Build();
            NewDocument().rootVisualElement.Add(root);

            var state = root.Q<MapStateElement>();
            string[] Texts() => state.Query<TextElement>().ToList().Select(l => l.text).ToArray();

            // What the map sends: its zoom as it changes and the map point under the cursor.
            Signal.Send(StreamId.DataStream.MapZoom, 14.5f);
            Signal.Send(StreamId.DataStream.UIClientCursorPoint,
                new MapRaycastResult(Vector3.zero, new NetworkLocation { Latitude = 32.0853, Longitude = 34.7818, Altitude = 41.6f }));
            Assert.Equal(new[] { "32.0853000", "34.7818000", "Elev: 42m", "Zoom: 14.5" }, Texts());

            // A cursor off the map carries no location: the last one stays.
            Signal.Send(StreamId.DataStream.UIClientCursorPoint, new MapRaycastResult(null, null));
            Assert.Equal("32.0853000", Texts()[0]);

            // The projection label beside it.
            Assert.Contains(root.Query<Label>().ToList(), l => l.text == "ESPG::4326");

            // Off the panel the bar no longer follows the stream.
            root.RemoveFromHierarchy();
            Signal.Send(StreamId.DataStream.MapZoom, 3f);
            Assert.Equal("Zoom: 14.5", Texts()[3]);
        }

        [Fact]
        public void ACoordinateOutsideTheMapsLatitudeShowsTheOutOfBoundsErrorInsteadOfMoving()
        {
            var popups = PopupView();
            var search = Builder<AddressSearchUIBuilder>().Build();
            NewDocument().rootVisualElement.Add(search);

            // The map reaches latitude 85; 86 is refused before any move is asked for.
            search.Q<DropDownTextField>().value = "86 35";
            Submit(search.Q<SearchBarElement>().Children().OfType<Button>().Single());
            Frames();

            var error = popups.Q<MessagePopupElement>();
            Assert.NotNull(error);
        }
    }
}
