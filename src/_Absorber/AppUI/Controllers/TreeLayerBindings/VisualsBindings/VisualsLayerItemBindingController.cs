/*
 * Maps each VisualsLayerItemType to a layer name, an icon and a localized title for a checkbox
 * row. The name is fixed in the constructor, while the icon, title and checkbox flag are applied
 * again on every Bind.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.VisualsBindings
{
    public class VisualsLayerItemBindingController : LayerRowItemController<CheckBoxIconListViewElement>
    {
        private readonly VisualsLayerItemType _type;
        
        protected override string LayerName { get; }

        public VisualsLayerItemBindingController(VisualsLayerItemType itemType)
        {
            _type = itemType;

            // Any type outside the four listed throws here, so an unsupported value fails when the
            // binding is built rather than on Bind. For example, MapPins yields the layer name
            // "tilesets".
            LayerName = itemType switch
            {
                VisualsLayerItemType.Assets => "maplocatable",
                VisualsLayerItemType.Cameras => "camera",
                VisualsLayerItemType.FavoritesPins => "favorites",
                VisualsLayerItemType.MapPins => "tilesets",
                _ => throw new ArgumentOutOfRangeException(nameof(itemType), itemType, null)
            };
        }
        
        public override void Bind()
        {
            base.Bind();
            
            // These switches repeat the four cases of the constructor switch. A new enum member
            // needs an arm in all three switches.
            Root.SetImageClass(_type switch
            {
                VisualsLayerItemType.Assets => Sprite_Assets.AssetsAsset,
                VisualsLayerItemType.Cameras => Sprite_Assets.AssetsSecurityCamera,
                VisualsLayerItemType.FavoritesPins => Sprite_Assets.AssetsLocation,
                VisualsLayerItemType.MapPins => Sprite_Assets.AssetsPin,
                _ => throw new ArgumentOutOfRangeException()
            });
            
            Root.LocalizedText = _type switch
            {
                VisualsLayerItemType.Assets => Locale_Titles.Assets,
                VisualsLayerItemType.Cameras => Locale_Titles.Camera,
                VisualsLayerItemType.FavoritesPins => Locale_Titles.FavoritePins,
                VisualsLayerItemType.MapPins => Locale_Titles.MapPins,
                _ => throw new ArgumentOutOfRangeException()
            };
            
            Root.UseCheckbox = true;
        }
    }
}
