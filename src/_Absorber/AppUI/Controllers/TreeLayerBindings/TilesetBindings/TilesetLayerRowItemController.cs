/*
 * Drives a single tileset layer's checkbox row, showing a localized label built from the layer
 * name.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings
{
    [AbsLogAttribute("")]
    public partial class TilesetLayerRowItemController : LayerRowItemController<CheckBoxListViewElement>
    {
        protected override string LayerName { get; } = "";

        public TilesetLayerRowItemController(string layerName)
        {
            LayerName = layerName;
        }


        public override void Bind()
        {
            base.Bind();
            
            // The date and location entries hold empty strings, so the label template gets all
            // three keys but only name has a value.
            var labelValues = new Dictionary<string, string>
            {
                {"name", LayerName},
                {"date", ""},
                {"location", ""},
            };
            
            Root.LocalizedText = Locale_ListElements.TilesetLabel.WithArguments(labelValues);
        }

        public override void Unbind()
        {
            base.Unbind();
            // Clearing the text stops the element from keeping this layer's label after it is
            // unbound.
            Root.LocalizedText = null;
        }
    }
}
