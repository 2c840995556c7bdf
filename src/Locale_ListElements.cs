/*
 * Gives shared LocalizedString handles for list labels, all pointing into one string table. Each
 * handle is built by its own Lazy field the first time its property is read, and every later read
 * returns that same instance.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_ListElements
{
    /// <summary>
    /// Parsed when the class is first initialized; a malformed GUID string would throw there and
    /// leave the whole type unusable.
    /// </summary>
    private static readonly Guid TableGuid = new("4b21e599-97e3-b4a4-cb92-f154a0a2c111");
    
    /// <summary>
    /// The long converts to an entry reference by key id, not by key name.
    /// </summary>
    private static readonly Lazy<LocalizedString> _devicelabel = new(() => new LocalizedString(TableGuid, 32290482631102464L));
    public static LocalizedString DeviceLabel => _devicelabel.Value;

    private static readonly Lazy<LocalizedString> _favoriteplaceslabel = new(() => new LocalizedString(TableGuid, 25852940800000L));
    public static LocalizedString FavoritePlacesLabel => _favoriteplaceslabel.Value;

    private static readonly Lazy<LocalizedString> _geojsonplaceslabel = new(() => new LocalizedString(TableGuid, 37231743619072L));
    public static LocalizedString GeojsonPlacesLabel => _geojsonplaceslabel.Value;

    private static readonly Lazy<LocalizedString> _maplocatablelabel = new(() => new LocalizedString(TableGuid, 23340405903360L));
    public static LocalizedString MapLocatableLabel => _maplocatablelabel.Value;

    private static readonly Lazy<LocalizedString> _tilesetlabel = new(() => new LocalizedString(TableGuid, 110630686720L));
    public static LocalizedString TilesetLabel => _tilesetlabel.Value;
}
