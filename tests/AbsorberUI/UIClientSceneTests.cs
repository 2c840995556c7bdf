using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.Core.Network.Primatives;
using Doozy.Runtime.Signals;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Popup;
using Absorber.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // `player absorber` in UI-client mode: the UIClientScene the player registers builds 018's root into its document.
    [Collection(UiEngineCollection.Name)]
    public class UIClientSceneTests : UiEngineTest
    {
        [Fact]
        public void TheUIClientSceneBuildsTheDesktopRootAndItsPopupsOpenOnIt()
        {
            var root = UIClientScene();
            Assert.NotNull(root.Q<IconToggle>());
            Assert.NotNull(root.Q<SearchBarElement>());
            Assert.NotNull(root.Q<MapStateElement>());
            // PanelView took the locale's direction.
            Assert.True(root.ClassListContains(Style_Variables.Ltr.Class) || root.ClassListContains(Style_Variables.Rtl.Class));

            new MessagePopup().Show();
            Frames();
            Assert.NotNull(root.Q<MessagePopupElement>());
        }

        [Fact]
        public void TheUIClientScenesPopupBuildersOpenTheAssetMenuAtTheMapsPointWithTheSavedAffiliation()
        {
            var root = UIClientScene();

            // The map's "add asset" (OpenMapLocatableSelectMenu) at a point: a new asset starts there as a hostile (3)
            // unit unless the user chose another affiliation before.
            Signal.Send(StreamId.Popup.MapLocatableSelectPopup, (NetworkLocation?)new NetworkLocation { Latitude = 32.8, Longitude = 35.01 });
            Frames();
            var menu = root.Q<AssetCreationMenuElement>();
            Assert.NotNull(menu);
            Assert.Equal(32.8, menu.CoordinateField.value.Latitude, 6);
            Assert.Equal(35.01, menu.CoordinateField.value.Longitude, 6);
            Assert.Equal(3, (int)menu.SymbolComposite.value.Affiliation);

            // Cancelling a new asset builds nothing and closes the menu.
            Submit(menu.Footer.CancelButton);
            Frames();
            Assert.Null(menu.panel);
        }
    }
}
