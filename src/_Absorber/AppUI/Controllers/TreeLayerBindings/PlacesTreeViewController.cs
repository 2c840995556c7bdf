/*
 * Builds the places tree from exactly two root bindings, favorites then GeoJSON, and turns off
 * automatic expansion of the tree view.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.AppUI.Controllers.TreeLayerBindings.FavoritesBindings;
using _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings
{ 
    [UsedImplicitly]
    public class PlacesTreeViewController : TreeLayerBindingControllerBase
    {
        protected override List<TreeLayerBindingBase> BuildBaseLayer()
        {
            // View is already assigned here, because the base Bind looks up the TreeView before it
            // calls BuildTreeRoots.
            View.autoExpand = false;
            return new List<TreeLayerBindingBase>
            {
                new FavoritesLayerBinding(View),
                new GeojsonLayerBinding(View)
            };
        }
    }
}
