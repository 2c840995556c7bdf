using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.MRTK2App.Menus.Scroller;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Xunit;

namespace Tests.AbsorberApp
{
    // Layer menus and content lists: a menu fills its content populator with the XR checkbox
    // buttons through IContentPopulator; the populator takes them from its pool, puts them under
    // its container, shows only its window of entries and keeps one entry selected.
    [Collection(EngineCollection.Name)]
    public class ContentListTests
    {
        // The checkbox button prefab as the XR app's asset holds it.
        private static MrtkCheckboxButtonLink CheckboxPrefab() => XrButtons.Link(Engine.CreatePrefab("Checkbox"), toggle: true);

        // The menu: a content populator over a grid, with the XR scroller (up/down buttons and a
        // scroll bar) beside it.
        private static (ContentPopulator populator, Transform container, Interactable down, Transform bar) Menu(int window)
        {
            var go = TestScene.Inactive("LayerMenu");
            var container = new GameObject("Grid").transform;
            container.SetParent(go.transform, false);

            var scroller = go.AddComponent<ScrollerMRTK>();
            var up = new GameObject("Up").AddComponent<Interactable>();
            var down = new GameObject("Down").AddComponent<Interactable>();
            var bar = new GameObject("ScrollBar").transform;
            TestScene.Field(scroller, "upButton", up);
            TestScene.Field(scroller, "downButton", down);
            TestScene.Field(scroller, "scrollBar", bar);

            var populator = go.AddComponent<ContentPopulator>();
            populator._staticItems = new StaticContentItem[0];
            TestScene.Field(populator, "container", container);
            TestScene.Field(populator, "gridViewSize", window);
            TestScene.Field(populator, "_scroller", scroller);
            go.SetActive(true);
            return (populator, container, down, bar);
        }

        private static MrtkCheckboxButtonLink Entry(Transform container, string name) =>
            container.GetComponentsInChildren<MrtkCheckboxButtonLink>(true).Single(b => b.gameObject.name == name);

        [Fact]
        public void EntriesAreListedSortedAndSelectedOneAtATime()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var prefab = CheckboxPrefab();
                var (populator, container, down, bar) = Menu(window: 2);
                IContentPopulator menu = populator;
                var pressed = new List<string>();

                foreach (var name in new[] { "Roads", "Buildings", "Terrain" })
                    Assert.True(menu.AddItem(new ContentItemCreationArguments(prefab, name, Pressable: true,
                        OnPressed: on => pressed.Add(name + ":" + on)), out _));
                // As the menus do after filling the list.
                menu.UpdateRelativeIndexes();
                menu.Refresh().Forget();
                scene.Frames(6);

                var entries = Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i)).ToList();
                Assert.Equal(new[] { "Buildings", "Roads", "Terrain" }, entries.Select(t => t.name));
                Assert.Equal("Roads", Entry(container, "Roads").Text);
                // Only the first two fit the menu's window.
                Assert.Equal(new[] { true, true, false }, entries.Select(t => t.gameObject.activeSelf));

                Assert.Equal(2f / 3f, bar.localScale.y, 3);

                // Scrolling down moves the window by one entry.
                down.TriggerOnClick();
                scene.Frames(6);
                Assert.Equal(new[] { false, true, true }, entries.Select(t => t.gameObject.activeSelf));
                Assert.False(down.IsEnabled);

                Entry(container, "Roads").TriggerClick();
                Entry(container, "Terrain").TriggerClick();
                // Buildings is scrolled out of the window and takes no press.
                Entry(container, "Buildings").TriggerClick();

                Assert.Equal(new[] { "Roads:True", "Terrain:True" }, pressed);
                Assert.True(Entry(container, "Terrain").IsToggled);
                Assert.False(Entry(container, "Roads").IsToggled);

                Assert.True(menu.Remove("Buildings"));
                menu.Refresh().Forget();
                scene.Frames(6);
                Assert.False(Entry(container, "Buildings").gameObject.activeSelf);
                Assert.True(Entry(container, "Roads").gameObject.activeSelf);
                Assert.True(Entry(container, "Terrain").gameObject.activeSelf);

                // A second entry under a name already listed is refused.
                Assert.False(menu.AddItem(new ContentItemCreationArguments(prefab, "Roads"), out _));
            });
        }
    }
}
