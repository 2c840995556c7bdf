/*
 * Drives the desktop UI client of a solo session through its message popups, locale handling,
 * input locking, search bar, simulation button and map settings menu. Every test starts on a
 * loaded map through StartUiOnTheMap and ends by asserting that Quit returns 0. Popups are opened
 * through their model object (MessagePopup) and then found in the UI tree by element type. Input
 * locking is observed through the input asset, reached by reflection on ActionMapContainer's
 * private _controller field. The search test runs its own HttpListener as the GeoServer and checks
 * the query string it receives. The locale choice is process-wide, so the locale test clears it at
 * its end.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Popup;
using _Absorber.Settings.Raw;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>The UI client's popups, search and map-view controls in a solo session, used as a user would.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>
        /// Sends one pooled PointerMoveEvent aimed at the element. The using declaration returns
        /// the event to its pool after SendEvent.
        /// </summary>
        static void PointerMove(VisualElement target)
        {
            using var move = PointerMoveEvent.GetPooled();
            move.target = target;
            target.SendEvent(move);
        }

        [Fact]
        public void AMessagePopupOpensOnTheUiClosesOnOkAndATimedOneClosesWhenItsTimeIsUp()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // Counts the OK callbacks so the test can tell that pressing OK ran the callback
            // exactly once.
            int ok = 0;
            var message = new MessagePopup().SetContent(Locale_Messages.DeleteAssets);
            message.PerformOnOk(() => ok++);
            message.Show();
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "the popup did not open");
            var element = root.Q<MessagePopupElement>();
            Assert.IsType<MessagePopupController>(element.userData);
            // Assert.Same requires the content label to hold the very LocalizedString passed to
            // SetContent, not a copy of its text.
            Assert.Same(Locale_Messages.DeleteAssets, element.ContentLabel.LocalizedText);
            // Asking again for the same popup does not stack a second one.
            message.Show();
            // Lets the session run briefly so that a second popup, if one were created, would
            // already be in the tree when the elements are counted.
            session.RunUntil(() => false, 0.1);
            Assert.Single(root.Query<MessagePopupElement>().ToList());
            Submit(element.Footer.OkButton);
            Assert.Equal(1, ok);
            // A null parent shows that OK removed the element from the tree.
            Assert.Null(element.parent);

            var timed = new MessagePopup();
            // With a short duration and no button pressed, the popup must close by itself. The
            // timing bound below accepts a close between 0.8 and 5 seconds.
            timed.SetDuration(PopupDuration.Short);
            timed.Show();
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "the timed popup did not open");
            var timedElement = root.Q<MessagePopupElement>();
            var clock = Stopwatch.StartNew();
            Assert.True(session.RunUntil(() => timedElement.parent == null, 5), "the timed popup stayed");
            // The stopwatch starts only after the popup is found, so the measured time slightly
            // undercounts how long it was shown.
            Assert.InRange(clock.ElapsedMilliseconds, 800, 5000);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ATimedPopupClosesOnceWhenItsTimeIsUpAndOpensAgainWhenShownAgain()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            var timed = new MessagePopup();
            timed.SetDuration(PopupDuration.Short);
            // The same MessagePopup object is shown twice. Each round must open a fresh element
            // and see it closed by its own timer.
            for (var shown = 0; shown < 2; shown++)
            {
                timed.Show();
                Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "the timed popup did not open");
                var element = root.Q<MessagePopupElement>();
                Assert.True(session.RunUntil(() => element.parent == null, 5), "the timed popup stayed");
            }
            // Past both timers: nothing closes a popup that is gone already.
            session.RunUntil(() => false, 1.5);
            // Faults() is searched for any entry that names PopupViewController. A timer acting
            // late on a popup that was already closed would show up here.
            Assert.DoesNotContain(Faults(), fault => fault.Contains(nameof(PopupViewController)));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheUiFollowsTheLocalesThemeAndDirection()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // Picks the UIDocument whose root is the UI root. Its panel settings hold the theme
            // style sheet that is checked for a swap below.
            var document = UnityEngine.Object.FindObjectsOfType<UIDocument>().Single(d => d.rootVisualElement == root);
            // Setting the locale takes effect at once: the direction and class asserts follow
            // without running the session.
            LocalizationSettings.SelectedLocale = Locale.CreateLocale("he");
            Assert.Equal(LanguageDirection.RTL, root.languageDirection);
            Assert.True(root.ClassListContains(Style_Variables.Rtl.Class));
            // Keeps the theme used for right-to-left. After the switch back to English, NotSame
            // shows that the theme sheet was replaced, not just the classes.
            var rtl = document.panelSettings.themeStyleSheet;
            LocalizationSettings.SelectedLocale = Locale.CreateLocale("en");
            Assert.Equal(LanguageDirection.LTR, root.languageDirection);
            Assert.True(root.ClassListContains(Style_Variables.Ltr.Class));
            Assert.False(root.ClassListContains(Style_Variables.Rtl.Class));
            Assert.NotSame(rtl, document.panelSettings.themeStyleSheet);
            Assert.Equal(0, session.Quit());
            // Later starts in this process choose their locale again.
            LocalizationSettings.SelectedLocale = null;
        }

        [Fact]
        public void APointerOverAControlLocksTheMapInputAndTheBareViewReleasesIt()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // Reads the private _controller field of the input container by reflection, and takes
            // its asset to check which action maps are enabled. Renaming that field breaks this
            // line.
            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic)!
                .GetValue(ActionMapContainer.Instance)).asset;
            Assert.True(input.FindActionMap("WorldMap").enabled);

            // Moving the pointer over the Snapshot icon button must turn off both the Camera and
            // WorldMap maps, so the map stops taking input under a control.
            PointerMove(root.Q("Snapshot").Q<IconButton>());
            Assert.False(input.FindActionMap("Camera").enabled);
            Assert.False(input.FindActionMap("WorldMap").enabled);

            // Walks up to the topmost element of the panel. With no control under it, moving the
            // pointer there counts as the bare map view.
            var view = root;
            while (view.parent != null) view = view.parent;
            PointerMove(view);
            Assert.True(input.FindActionMap("Camera").enabled);
            Assert.True(input.FindActionMap("WorldMap").enabled);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ACoordinateOutsideTheMapsLatitudeShowsTheOutOfBoundsErrorInsteadOfMoving()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The centre before the search, used to show that the map did not move.
            var before = ActiveMap.Current.GetMapCenterLatLong();

            // The map reaches latitude 85; 86 is refused before any move is asked for.
            root.Q<DropDownTextField>().value = "86 35";
            // The search bar's only Button child is its submit button. Single fails if the bar
            // ever gets a second one.
            Submit(root.Q<SearchBarElement>().Children().OfType<Button>().Single());
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "no error");
            // The latitude is compared exactly, because any move toward 86 would change it.
            Assert.Equal(before.Latitude, ActiveMap.Current.GetMapCenterLatLong().Latitude);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TypedTextGoesToTheGeoServerSearchAndEnterTakesTheClosestPlace()
        {
            // The offline search asks the GeoServer (loopback here) for OSM places whose names hold the text.
            const string places = "{\"type\":\"FeatureCollection\",\"features\":[" +
                "{\"type\":\"Feature\",\"properties\":{\"name\":\"Haifa Port\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[35.0,32.82]}}," +
                "{\"type\":\"Feature\",\"properties\":{\"name\":\"Haifa\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[34.99,32.79]}}]}";
            // Binding a listener to port 0 gets a free loopback port from the system. The listener
            // is stopped right away so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var geoServer = new HttpListener();
            geoServer.Prefixes.Add($"http://127.0.0.1:{port}/");
            geoServer.Start();
            string asked = null;
            // BeginGetContext is called once, so this listener answers only the first search
            // request.
            geoServer.BeginGetContext(result =>
            {
                var context = geoServer.EndGetContext(result);
                // The query is unescaped so the asserts below can look for the filter text as
                // written.
                asked = Uri.UnescapeDataString(context.Request.Url!.Query);
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(places));
                context.Response.Close();
            }, null);
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The GeoServer path is set after the UI has started and before any text is typed, so
            // the first search goes to this listener.
            DataPath.GeoServerPath = $"http://127.0.0.1:{port}";

            var field = root.Q<DropDownTextField>();
            field.value = "Haifa";
            // Two choices means both features of the answer were listed.
            Assert.True(session.RunUntil(() => field.choices.Count == 2, 5), "no places were listed");
            Assert.Contains("typeName=osm:osm_places", asked);
            Assert.Contains("name_en ilike '%Haifa%'", asked);
            // The closest name comes first.
            Assert.Equal(new[] { "Haifa", "Haifa Port" }, field.choices);
            // Submitting while the list is shown takes the first choice: the field becomes "Haifa"
            // and the map heads for its point.
            Submit(root.Q<SearchBarElement>().Children().OfType<Button>().Single());
            Assert.Equal("Haifa", field.value);
            // GeoJSON lists longitude first, so the point [34.99, 32.79] gives latitude 32.79,
            // which is the value the map centre must reach within 1e-4.
            Assert.True(session.RunUntil(() => Math.Abs(ActiveMap.Current.GetMapCenterLatLong().Latitude - 32.79) < 1e-4, 8), "the map did not move there");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void WithoutTheSimulationLicenceTheSimulationButtonStaysDisabledAndOpensNoMenu()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var button = root.Q("Simulation");

            // The button is disabled from the start, before any simulation state arrives.
            Assert.False(button.enabledSelf);
            // The server announcing a running simulation does not enable it: without the module the controller never listens.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.NetworkSimulationState, true);
            Assert.False(button.enabledSelf);
            // Even a submit sent straight to the disabled button must open no menu. The short run
            // gives any menu time to appear before the check.
            Submit(button);
            session.RunUntil(() => false, 0.1);
            Assert.Null(root.Q<_Absorber.AppUI.Components.Popup.SimulationMenu.SimulationMenu>());
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMapSettingsButtonTogglesTheLayerMenuWhoseRasterChoiceFollowsTheWorldCoverage()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var button = root.Q("MapSettings");

            Submit(button);
            var menu = root.Q<MapSettingsMenuElement>();
            Assert.NotNull(menu);
            // The coordinate system dropdown offers exactly one choice, spelled as written here.
            Assert.Equal(new[] { "ESPG:4326" }, menu.CoordinateSystemDropdown.choices);
            Assert.True(menu.RasterDropdown.enabledSelf);
            // World coverage on: the raster layer cannot be picked.
            AttributionManager.Instance.SetWorldCoverageEnabled(true);
            // Turning world coverage on disables the raster dropdown of the menu that is already
            // open, without reopening it.
            Assert.False(menu.RasterDropdown.enabledSelf);

            Submit(button);
            // A second submit on the same button closes the menu. A null panel shows it was
            // removed from the tree.
            Assert.Null(menu.panel);
            Assert.Equal(0, session.Quit());
        }
    }
}
