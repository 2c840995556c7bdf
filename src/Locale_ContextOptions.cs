/*
 * Provides option captions as lazily built LocalizedString objects, all taken from one string
 * table named by TableGuid. Each option is a private Lazy field, whose factory pairs the table
 * GUID with a numeric entry key, plus a public property that returns that Lazy's value. The first
 * read of a property builds the object, and later reads from anywhere return that same instance.
 * Nothing has to be called first, and the class keeps no state beyond these cached objects.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_ContextOptions
{
    /// <summary>
    /// This table differs from the ones used by Locale_Buttons, Locale_Defaults and Locale_Dynamic.
    /// A key id has meaning only inside its own table, so a key copied from another class would
    /// point at an unrelated or absent entry.
    /// </summary>
    private static readonly Guid TableGuid = new Guid("d42b5634-83ab-5824-9bb0-0e2106c0d855");
    #region Adjust
    /// <summary>
    /// The factory reads TableGuid only when it first runs, which is after static initialization
    /// has set that field. For that reason the order of the field declarations does not change the
    /// result.
    /// </summary>
    private static readonly Lazy<LocalizedString> _adjust = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2970173014016L));
    /// <summary>
    /// Every caller shares this one instance. Setting its arguments or subscribing to its change
    /// event affects every other place that uses Adjust, so code that needs its own arguments
    /// should create a separate LocalizedString with the same table and key.
    /// </summary>
    public static LocalizedString Adjust => _adjust.Value;
    #endregion
    #region Assets
    /// <summary>
    /// If two threads read this property for the first time at once, Lazy's default thread-safe
    /// mode still runs the factory only once, and both threads receive the same object.
    /// </summary>
    private static readonly Lazy<LocalizedString> _assets = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)14558815152640000L));
    public static LocalizedString Assets => _assets.Value;
    #endregion
    #region AssetSelection
    private static readonly Lazy<LocalizedString> _assetselection = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2712282038272L));
    public static LocalizedString AssetSelection => _assetselection.Value;
    #endregion
    #region ClearLayer
    private static readonly Lazy<LocalizedString> _clearlayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)1917608230912L));
    public static LocalizedString ClearLayer => _clearlayer.Value;
    #endregion
    #region Copy
    private static readonly Lazy<LocalizedString> _copy = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)12787799629201408L));
    public static LocalizedString Copy => _copy.Value;
    #endregion
    #region CreateCamera
    private static readonly Lazy<LocalizedString> _createcamera = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)60865273524801536L));
    public static LocalizedString CreateCamera => _createcamera.Value;
    #endregion
    #region CreateGroup
    private static readonly Lazy<LocalizedString> _creategroup = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)39462682448871424L));
    public static LocalizedString CreateGroup => _creategroup.Value;
    #endregion
    #region Delete
    /// <summary>
    /// This is not the same entry as Locale_Buttons.Delete. The table and the key both differ, so
    /// the two can be translated differently, and editing one leaves the other unchanged.
    /// </summary>
    private static readonly Lazy<LocalizedString> _delete = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)588894666752L));
    public static LocalizedString Delete => _delete.Value;
    #endregion
    #region DeleteAllAssets
    private static readonly Lazy<LocalizedString> _deleteallassets = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)58427685582942208L));
    public static LocalizedString DeleteAllAssets => _deleteallassets.Value;
    #endregion
    #region DeleteLayer
    private static readonly Lazy<LocalizedString> _deletelayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2013481631744L));
    public static LocalizedString DeleteLayer => _deletelayer.Value;
    #endregion
    #region DisableLayer
    private static readonly Lazy<LocalizedString> _disablelayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)926582276096L));
    public static LocalizedString DisableLayer => _disablelayer.Value;
    #endregion
    #region DownloadLayer
    private static readonly Lazy<LocalizedString> _downloadlayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)58014317485379584L));
    public static LocalizedString DownloadLayer => _downloadlayer.Value;
    #endregion
    #region Edit
    private static readonly Lazy<LocalizedString> _edit = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)529809506304L));
    public static LocalizedString Edit => _edit.Value;
    #endregion
    #region EnableLayer
    private static readonly Lazy<LocalizedString> _enablelayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)764526952448L));
    public static LocalizedString EnableLayer => _enablelayer.Value;
    #endregion
    #region FirstPerson
    private static readonly Lazy<LocalizedString> _firstperson = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2374992887808L));
    public static LocalizedString FirstPerson => _firstperson.Value;
    #endregion
    #region HideAllFeatures
    private static readonly Lazy<LocalizedString> _hideallfeatures = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)1113581125632L));
    public static LocalizedString HideAllFeatures => _hideallfeatures.Value;
    #endregion
    #region Measure
    private static readonly Lazy<LocalizedString> _measure = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2158537441280L));
    public static LocalizedString Measure => _measure.Value;
    #endregion
    #region Navigate
    private static readonly Lazy<LocalizedString> _navigate = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)65730740224L));
    public static LocalizedString Navigate => _navigate.Value;
    #endregion
    #region NewFavorite
    /// <summary>
    /// This entry is also separate from Locale_Defaults.NewFavorite, which lives in another table
    /// under another key. Picking one property over the other decides which table's text is shown.
    /// </summary>
    private static readonly Lazy<LocalizedString> _newfavorite = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2807907975168L));
    public static LocalizedString NewFavorite => _newfavorite.Value;
    #endregion
    #region OpenViewPlayer
    private static readonly Lazy<LocalizedString> _openviewplayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2537178234880L));
    public static LocalizedString OpenViewPlayer => _openviewplayer.Value;
    #endregion
    #region Paste
    private static readonly Lazy<LocalizedString> _paste = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)12787686479462400L));
    public static LocalizedString Paste => _paste.Value;
    #endregion
    #region Radius
    private static readonly Lazy<LocalizedString> _radius = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2330113835008L));
    public static LocalizedString Radius => _radius.Value;
    #endregion
    #region RenameLayer
    private static readonly Lazy<LocalizedString> _renamelayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)1372143190016L));
    public static LocalizedString RenameLayer => _renamelayer.Value;
    #endregion
    #region SaveLayer
    private static readonly Lazy<LocalizedString> _savelayer = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)50420519235772416L));
    public static LocalizedString SaveLayer => _savelayer.Value;
    #endregion
    #region SaveLayerAs
    private static readonly Lazy<LocalizedString> _savelayeras = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)1206711451648L));
    public static LocalizedString SaveLayerAs => _savelayeras.Value;
    #endregion
    #region ShowAllFeatures
    private static readonly Lazy<LocalizedString> _showallfeatures = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)996761370624L));
    public static LocalizedString ShowAllFeatures => _showallfeatures.Value;
    #endregion
    #region StreetView
    private static readonly Lazy<LocalizedString> _streetview = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2890363797504L));
    public static LocalizedString StreetView => _streetview.Value;
    #endregion
    #region ThirdPerson
    private static readonly Lazy<LocalizedString> _thirdperson = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2448623894528L));
    public static LocalizedString ThirdPerson => _thirdperson.Value;
    #endregion
    #region Track
    private static readonly Lazy<LocalizedString> _track = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2093374734336L));
    public static LocalizedString Track => _track.Value;
    #endregion
    #region UngroupGroup
    private static readonly Lazy<LocalizedString> _ungroupgroup = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)39462941279371264L));
    public static LocalizedString UngroupGroup => _ungroupgroup.Value;
    #endregion
    #region VideoProjection
    private static readonly Lazy<LocalizedString> _videoprojection = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2599589478400L));
    public static LocalizedString VideoProjection => _videoprojection.Value;
    #endregion
    #region Viewshed
    private static readonly Lazy<LocalizedString> _viewshed = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)2242654208000L));
    /// <summary>
    /// To add an option, add another field and property pair with a field name not used elsewhere
    /// in this class and the entry's key id from this table. Nothing here checks that the key
    /// exists in the table.
    /// </summary>
    public static LocalizedString Viewshed => _viewshed.Value;
    #endregion
}
