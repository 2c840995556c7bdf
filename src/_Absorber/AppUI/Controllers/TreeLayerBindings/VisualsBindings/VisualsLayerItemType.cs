namespace _Absorber.AppUI.Controllers.TreeLayerBindings.VisualsBindings
{
    /// <summary>
    /// The rows under the visuals layer of the side panel: placed assets, cameras, favourite pins
    /// and map (tileset) pins.
    /// </summary>
    public enum VisualsLayerItemType
    {
        Assets,
        Cameras,
        FavoritesPins,
        MapPins
    }
}
