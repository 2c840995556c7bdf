/*
 * Collects the localized titles used for menus and confirmation dialogs, such as layer, favorite
 * and asset deletion, saving, settings and errors. All entries live in one string table identified
 * by TableGuid and are addressed by numeric key ids. Each title sits behind its own Lazy field, so
 * nothing is allocated until a title is read, and from then on the same LocalizedString object is
 * returned to every caller.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_MenuTitles
{
    /// <summary>
    /// Identifies this table only; titles named like members of other classes, for example
    /// DeleteAssets or Error, resolve from their own tables and can carry different text.
    /// </summary>
    private static readonly Guid TableGuid = new("e738d1f9-cbe3-e324-9925-bdc425e3d775");
    
    /// <summary>
    /// Lazy uses its default thread-safe mode here, so concurrent first reads still run the factory
    /// once and publish a single instance.
    /// </summary>
    private static readonly Lazy<LocalizedString> _boundswarning = new(() => new LocalizedString(TableGuid, 42701895142748160L));
    /// <summary>
    /// Because the instance is shared, arguments or event handlers that one caller attaches to it
    /// are seen by every other caller of the same property.
    /// </summary>
    public static LocalizedString BoundsWarning => _boundswarning.Value;

    private static readonly Lazy<LocalizedString> _clearlayer = new(() => new LocalizedString(TableGuid, 42700129454010368L));
    public static LocalizedString ClearLayer => _clearlayer.Value;

    private static readonly Lazy<LocalizedString> _createlayer = new(() => new LocalizedString(TableGuid, 42731008515649536L));
    public static LocalizedString CreateLayer => _createlayer.Value;

    /// <summary>
    /// Locale_Messages also has a DeleteAssets member, but under another table and id; this one
    /// reads from the menu titles table and is resolved separately.
    /// </summary>
    private static readonly Lazy<LocalizedString> _deleteassets = new(() => new LocalizedString(TableGuid, 20330625839411200L));
    public static LocalizedString DeleteAssets => _deleteassets.Value;

    private static readonly Lazy<LocalizedString> _deletecameras = new(() => new LocalizedString(TableGuid, 45581117244985344L));
    public static LocalizedString DeleteCameras => _deletecameras.Value;

    private static readonly Lazy<LocalizedString> _deletefavorite = new(() => new LocalizedString(TableGuid, 42696251895459840L));
    public static LocalizedString DeleteFavorite => _deletefavorite.Value;

    private static readonly Lazy<LocalizedString> _deletefeature = new(() => new LocalizedString(TableGuid, 42702325595779072L));
    public static LocalizedString DeleteFeature => _deletefeature.Value;

    private static readonly Lazy<LocalizedString> _deletelayer = new(() => new LocalizedString(TableGuid, 42700129097494528L));
    public static LocalizedString DeleteLayer => _deletelayer.Value;

    private static readonly Lazy<LocalizedString> _destroygroup = new(() => new LocalizedString(TableGuid, 42706485766533120L));
    public static LocalizedString DestroyGroup => _destroygroup.Value;

    private static readonly Lazy<LocalizedString> _discardchanges = new(() => new LocalizedString(TableGuid, 42698699817103360L));
    public static LocalizedString DiscardChanges => _discardchanges.Value;

    /// <summary>
    /// This Error and Locale_Popup.Error are separate objects from separate tables, so changing one
    /// leaves the other untouched.
    /// </summary>
    private static readonly Lazy<LocalizedString> _error = new(() => new LocalizedString(TableGuid, 42703496293134336L));
    public static LocalizedString Error => _error.Value;

    private static readonly Lazy<LocalizedString> _favorite = new(() => new LocalizedString(TableGuid, 14737487194378240L));
    public static LocalizedString Favorite => _favorite.Value;

    private static readonly Lazy<LocalizedString> _mapsettings = new(() => new LocalizedString(TableGuid, 3537976904273920L));
    public static LocalizedString MapSettings => _mapsettings.Value;

    private static readonly Lazy<LocalizedString> _nofavoriteselected = new(() => new LocalizedString(TableGuid, 42696498814136320L));
    public static LocalizedString NoFavoriteSelected => _nofavoriteselected.Value;

    private static readonly Lazy<LocalizedString> _overridefavorite = new(() => new LocalizedString(TableGuid, 42694453596008448L));
    public static LocalizedString OverrideFavorite => _overridefavorite.Value;

    private static readonly Lazy<LocalizedString> _saveload = new(() => new LocalizedString(TableGuid, 4985600110907392L));
    public static LocalizedString SaveLoad => _saveload.Value;

    private static readonly Lazy<LocalizedString> _selectsavename = new(() => new LocalizedString(TableGuid, 42731732691595264L));
    public static LocalizedString SelectSaveName => _selectsavename.Value;

    private static readonly Lazy<LocalizedString> _tileadjustment = new(() => new LocalizedString(TableGuid, 4993699878162432L));
    public static LocalizedString TileAdjustment => _tileadjustment.Value;
}
