using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers.TreeLayerBindings;
using _Absorber.AppUI.UIBuilder;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.Network.Render;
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
        [Fact]
        public void TheLayersTreeRowsSwitchTheSharedRenderLayersAndFollowThem()
        {
            var network = StartHost();
            var layers = Spawned<RenderLayerManager>();

            // The panel's tree element: a UXML asset holding the TreeView the controller fills.
            var treeAsset = ScriptableObject.CreateInstance<VisualTreeAsset>();
            treeAsset.roots.Add(new VisualTreeAsset.Node { elementType = typeof(TreeView) });
            var tree = Builder<ContainerUIBuilder>();
            SetField(tree, "baseElement", treeAsset);
            var panel = Builder<LayersUIBuilder>(new LayersTreeViewController());
            SetField(panel, "treeElementBuilders", new List<InterfaceReference<IUIElementBuilder>> { new() { UnderlyingValue = tree } });
            var root = panel.Build();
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
    }
}
