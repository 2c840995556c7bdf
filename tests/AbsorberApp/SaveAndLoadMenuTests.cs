using System.IO;
using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.App.Components.UI.Menu.SaveAndLoad;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using _Absorber.Settings.Raw;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // Save/load menu: saving the session needs the save/load module of the licence. This build has
    // no licence, so a save the user names is taken as done but writes no file, and the menu
    // lists no save.
    [Collection(EngineCollection.Name)]
    public class SaveAndLoadMenuTests
    {
        private static MrtkCheckboxButtonLink Button(string name) => XrButtons.InScene(name);

        private static InterfaceReference<T> Ref<T>(Object value) where T : class => new() { UnderlyingValue = value };

        [Fact]
        public void WithoutTheSaveLoadModuleASaveWritesNoFile()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var settings = TestScene.Inactive("ApplicationSettingsManager");
                settings.AddComponent<ApplicationSettingsManager>();
                settings.SetActive(true);
                var saves = TestScene.Inactive("SceneSaveAndLoadManager");
                saves.AddComponent<NetworkObject>();
                saves.AddComponent<SceneSaveAndLoadManager>();
                saves.SetActive(true);
                // The saves folder as the server's first start leaves it.
                var folder = Path.Combine(DataPath.CachedDataPath, "Saves");
                Directory.CreateDirectory(folder);
                var network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
                scene.Frames(1);
                Assert.True(network.StartHost());

                var card = Engine.CreatePrefab("SaveCard");
                XrButtons.Link(card, toggle: true);

                var menuObject = TestScene.Inactive("SaveAndLoadMenu");
                var list = new GameObject("Files");
                list.transform.SetParent(menuObject.transform, false);
                var form = new GameObject("NewSave");
                form.transform.SetParent(menuObject.transform, false);
                var populator = menuObject.AddComponent<ContentPopulator>();
                populator._staticItems = new StaticContentItem[0];
                TestScene.Field(populator, "container", list.transform);
                TestScene.Field(populator, "gridViewSize", 5);
                var name = new GameObject("SaveName").AddComponent<TMP_InputField>();
                var save = Button("Save");
                var menu = menuObject.AddComponent<SaveAndLoadMenu>();
                TestScene.Field(menu, "saveCardPrefab", card);
                TestScene.Field(menu, "contentPopulator", Ref<IContentPopulator>(populator));
                TestScene.Field(menu, "saveFile", Ref<IGenericButton>(save));
                TestScene.Field(menu, "loadFile", Ref<IGenericButton>(Button("Load")));
                TestScene.Field(menu, "deleteFile", Ref<IGenericButton>(Button("Delete")));
                TestScene.Field(menu, "addFile", Ref<IGenericButton>(Button("Add")));
                TestScene.Field(menu, "saveName", name);
                TestScene.Field(menu, "saveFileContainer", form);
                TestScene.Field(menu, "filesContainer", list);
                menuObject.SetActive(true);
                scene.Frames(2);

                name.text = "Briefing";
                save.GetComponent<Interactable>().TriggerOnClick();
                scene.Frames(3);

                // The menu takes the save as done: it clears the name and shows the list again.
                Assert.Equal("", name.text);
                Assert.True(list.activeSelf);
                Assert.False(form.activeSelf);
                Assert.Empty(Directory.GetFiles(folder));
                Assert.Empty(SceneSaveAndLoadManager.Instance.GetSaveFileNames());
                Assert.Equal(0, list.transform.childCount);
                network.Shutdown();
            });
        }
    }
}
