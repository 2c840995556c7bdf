/*
 * Provides localized message texts for confirmations about deleting assets, cameras and favorites
 * and about overriding favorites, all from a single string table. Each property returns one cached
 * LocalizedString, built lazily on first read.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Messages
{
    /// <summary>
    /// A different GUID from Locale_MenuTitles, so the same-named members there, such as
    /// DeleteAssets, point at different entries.
    /// </summary>
    private static readonly Guid TableGuid = new("585a0e22-4452-3be4-bbf2-ec16f6a84a16");
    
    /// <summary>
    /// The numeric key id selects the entry within this table only; the same id under another GUID
    /// would refer to a different string.
    /// </summary>
    private static readonly Lazy<LocalizedString> _deleteassets = new(() => new LocalizedString(TableGuid, 5519535016259584L));
    public static LocalizedString DeleteAssets => _deleteassets.Value;

    private static readonly Lazy<LocalizedString> _deletecameras = new(() => new LocalizedString(TableGuid, 30773507023065088L));
    public static LocalizedString DeleteCameras => _deletecameras.Value;

    /// <summary>
    /// Like every member here, this creates no string text when read; it only builds a reference
    /// that is resolved to text later.
    /// </summary>
    private static readonly Lazy<LocalizedString> _deletefavorite = new(() => new LocalizedString(TableGuid, 150455603200L));
    public static LocalizedString DeleteFavorite => _deletefavorite.Value;

    private static readonly Lazy<LocalizedString> _deletestring = new(() => new LocalizedString(TableGuid, 21887602688L));
    public static LocalizedString DeleteString => _deletestring.Value;

    private static readonly Lazy<LocalizedString> _editfavoritetitle = new(() => new LocalizedString(TableGuid, 402390667264L));
    public static LocalizedString EditFavoriteTitle => _editfavoritetitle.Value;

    private static readonly Lazy<LocalizedString> _overridefavoritemessage = new(() => new LocalizedString(TableGuid, 17352453935104L));
    public static LocalizedString OverrideFavoriteMessage => _overridefavoritemessage.Value;

    private static readonly Lazy<LocalizedString> _overridetitle = new(() => new LocalizedString(TableGuid, 17248846237696L));
    public static LocalizedString OverrideTitle => _overridetitle.Value;
}
