namespace _Absorber.Infrastructure.Utility
{
    /// <summary>
    /// The kinds of entries that get a default group of context-menu options.
    /// </summary>
    public enum DefaultContextOptionType
    {
        LayerFolder,
        LayerPin,
        FavoritePlace,
        Tileset_Packet
    }
}
