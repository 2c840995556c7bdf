using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers.TreeLayerBindings;
using _Absorber.AppUI.UIBuilder;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Utility;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // The side panel's layer tree (018's LayersUIBuilder with LayersTreeViewController) over the session's network lists.
    [Collection(UiEngineCollection.Name)]
    public class SidePanelTests : UiEngineTest
    {
        /// <summary>A side panel builder whose tree element is a UXML asset holding the TreeView its controller fills.</summary>
        private static T Panel<T>(object controller) where T : UIElementBuilder
        {
            var treeAsset = ScriptableObject.CreateInstance<VisualTreeAsset>();
            treeAsset.roots.Add(new VisualTreeAsset.Node { elementType = typeof(TreeView) });
            var tree = Builder<ContainerUIBuilder>();
            SetField(tree, "baseElement", treeAsset);
            var panel = Builder<T>(controller);
            SetField(panel, "treeElementBuilders", new List<InterfaceReference<IUIElementBuilder>> { new() { UnderlyingValue = tree } });
            return panel;
        }

        [Fact]
        public void TheLayersTreeRowsSwitchTheSharedRenderLayersAndFollowThem()
        {
            var network = StartHost();
            var layers = Spawned<RenderLayerManager>();

            var root = Panel<LayersUIBuilder>(new LayersTreeViewController()).Build();
            NewDocument().rootVisualElement.Add(root);
            Frames();

            // The visuals layer: assets, cameras, favourite pins and map pins, each with its visibility checkbox.
            var rows = root.Query<CheckBoxIconListViewElement>().ToList();
            Assert.Equal(4, rows.Count);
            var cameras = rows[1];
            Assert.True(cameras.value); // a layer the server has not registered is shown
            cameras.value = false;
            Frames();
            Assert.False(layers.GetLayerStatus("camera"));
            Assert.True(layers.GetLayerStatus("maplocatable"));

            // Someone else shows the cameras again: the row follows the shared layer.
            layers.SetLayerOn("camera");
            Frames();
            Assert.True(cameras.value);
            network.Shutdown();
        }

        [Fact]
        public void ThePlacesTreeListsTheSharedFavouritesAsTheyComeAndGo()
        {
            Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            // The context options asset of Resources that the rows take their menus from.
            Resources.Register(nameof(DefaultContextOptions), ScriptableObject.CreateInstance<DefaultContextOptions>());
            var network = StartHost();
            Spawned<RenderLayerManager>();
            var favorites = Spawned<FavoritePlacesManager>();
            var root = Panel<PlacesUIBuilder>(new PlacesTreeViewController()).Build();
            NewDocument().rootVisualElement.Add(root);
            Frames();

            var port = new NamedLocation { Name = "Port", Latitude = 32.82, Longitude = 35.0, Zoom = 14 };
            favorites.Add(port);
            Frames();
            root.Q<TreeView>().ExpandAll(); // the user opens the favourites
            Assert.Single(root.Query<IconListViewElement>().ToList());

            favorites.Remove(port);
            Frames();
            Assert.Empty(root.Query<IconListViewElement>().ToList());
            network.Shutdown();
        }
    }
}
