using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Popup;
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
            AbsorberScenes.Register(new AbsorberSession(new AbsorberStartOptions()));
            // What SceneTransitionManager.EnableUIClientMode loads once the map and the services are ready.
            SceneManager.LoadScene(SceneState.UIClientSceneName, LoadSceneMode.Additive);
            Frames();

            var root = Object.FindObjectOfType<UIDocument>().rootVisualElement;
            Assert.NotNull(root.Q<IconToggle>());
            Assert.NotNull(root.Q<SearchBarElement>());
            Assert.NotNull(root.Q<MapStateElement>());
            // PanelView took the locale's direction.
            Assert.True(root.ClassListContains(Style_Variables.Ltr.Class) || root.ClassListContains(Style_Variables.Rtl.Class));

            new MessagePopup().Show();
            Frames();
            Assert.NotNull(root.Q<MessagePopupElement>());
        }
    }
}
