using System.Collections.Generic;
using _Absorber.App.Components.UI.Menu.Layers;
using _Absorber.App.Utility;
using _Absorber.AppUI.ContextOption;
using _Absorber.AppUI.Controllers.TreeLayerBindings;
using _Absorber.AppUI.UIBuilder;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Utility;
using UnityEngine;
using UnityEngine.UIElements;

namespace Absorber.Player
{
    /// <summary>
    /// The side bar's panels of UIClientScene (018's builder assets): the layers and the places panels, split one above
    /// the other, each with the tree (a UXML asset holding the TreeView) its tree controller fills; and the default context
    /// options asset of Resources that the favourite rows (go to, edit, delete), the tileset rows (go to, adjust, show,
    /// hide, name, date) and the GeoJSON layer rows (a layer's folder and its features' pins) take their menus from.
    /// </summary>
    public static class AbsorberSidePanels
    {
        public static UIElementBuilder Build()
        {
            var options = ScriptableObject.CreateInstance<DefaultContextOptions>();
            AbsorberScenes.Set(options, "_contextGroups", new Dictionary<DefaultContextOptionType, _Absorber.Infrastructure.UI.ContextMenu.ContextOptionGroup>
            {
                [DefaultContextOptionType.FavoritePlace] = AbsorberContent.Options(new NavigateToFavoriteContextOption(),
                    new EditFavoriteContextOption(), new DeleteFavoriteContextOption()),
                [DefaultContextOptionType.Tileset_Packet] = AbsorberContent.Options(new NavigateToTilesetContextOption(),
                    new AdjustTilesetContextOption(), new EnableTilesetContextOption(), new DisableTilesetContextOption(),
                    new SeeTilesetNameContextOption(), new SeeTilesetDateContextOption()),
                [DefaultContextOptionType.LayerFolder] = AbsorberContent.Options(new NavigateToFeatureLayerContextOption(),
                    new FeatureLayerDownloadContextOption(), new SetAllVisibleFeatureLayerContextOption(), new SetAllHiddenFeatureLayerContextOption(),
                    new RenameLayerContextOption(), new SaveLayerContextOption(), new ClearLayerContextOption(), new DeleteLayerContextOption()),
                [DefaultContextOptionType.LayerPin] = AbsorberContent.Options(new EditFeatureContextOption(),
                    new NavigateToFeatureContextOption(), new DeleteFeatureContextOption())
            });
            Resources.Register(nameof(DefaultContextOptions), options);
            return AbsorberUIClientScene.Builder<SidebarSplitContentUIBuilder>("SidePanels", null,
                Panel<LayersUIBuilder>("Layers", new LayersTreeViewController()),
                Panel<PlacesUIBuilder>("Places", new PlacesTreeViewController()));
        }

        static UIElementBuilder Panel<T>(string name, object controller) where T : UIElementBuilder
        {
            var treeAsset = ScriptableObject.CreateInstance<VisualTreeAsset>();
            treeAsset.roots.Add(new VisualTreeAsset.Node { elementType = typeof(TreeView) });
            var tree = AbsorberUIClientScene.Builder<ContainerUIBuilder>(name + "Tree");
            AbsorberScenes.Set(tree, "baseElement", treeAsset);
            var panel = AbsorberUIClientScene.Builder<T>(name, controller);
            AbsorberScenes.Set(panel, "treeElementBuilders", new List<InterfaceReference<IUIElementBuilder>> { new() { UnderlyingValue = tree } });
            return panel;
        }
    }
}
