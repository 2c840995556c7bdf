/*
 * Static access to warning and error messages held in one Unity localization table, built like the
 * unit strings. Each property reads a Lazy that creates its LocalizedString once, from the table
 * GUID and a numeric entry key, and returns the cached instance afterwards. Lazy's default mode
 * lets only one thread run the factory, so concurrent first reads still share one object. Entries
 * stay sorted by property name.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Warnings
{
    /// <summary>
    /// This GUID differs from the unit table's, so an entry key copied over from Locale_Units would
    /// point into this table instead.
    /// </summary>
    private static readonly Guid TableGuid = new Guid("b8784b1a-3528-ef14-7a98-316526313260");

    /// <summary>
    /// Backing fields are named by lowercasing the property name and putting an underscore in
    /// front, for example _boundingboxtoolarge for BoundingBoxTooLarge.
    /// </summary>
    private static readonly Lazy<LocalizedString> _boundingboxtoolarge = new(() =>
        new LocalizedString(TableGuid, 295167235469312));
    /// <summary>
    /// Hands out the shared instance; to fill in arguments, call WithArguments, which clones first
    /// so other readers of this property are unaffected.
    /// </summary>
    public static LocalizedString BoundingBoxTooLarge => _boundingboxtoolarge.Value;

    private static readonly Lazy<LocalizedString> _clearvalue = new(() =>
        new LocalizedString(TableGuid, 294495119224832));
    public static LocalizedString ClearValue => _clearvalue.Value;

    private static readonly Lazy<LocalizedString> _coordinatesoutofbounds = new(() =>
        new LocalizedString(TableGuid, 5502070697984));
    public static LocalizedString CoordinatesOutOfBounds => _coordinatesoutofbounds.Value;

    /// <summary>
    /// Nothing in this class checks that a key actually exists in the table.
    /// </summary>
    private static readonly Lazy<LocalizedString> _criticalbattery = new(() =>
        new LocalizedString(TableGuid, 7660430176256));
    public static LocalizedString CriticalBattery => _criticalbattery.Value;

    private static readonly Lazy<LocalizedString> _deleteallassets = new(() =>
        new LocalizedString(TableGuid, 8631227002880));
    public static LocalizedString DeleteAllAssets => _deleteallassets.Value;

    /// <summary>
    /// DeleteAllAssets, DeleteGroup, DeleteLayer and DeleteValue are four separate entries with
    /// unrelated keys; none is built from another.
    /// </summary>
    private static readonly Lazy<LocalizedString> _deletegroup = new(() =>
        new LocalizedString(TableGuid, 286962329595904));
    public static LocalizedString DeleteGroup => _deletegroup.Value;

    private static readonly Lazy<LocalizedString> _deletelayer = new(() =>
        new LocalizedString(TableGuid, 286017537454080));
    public static LocalizedString DeleteLayer => _deletelayer.Value;

    private static readonly Lazy<LocalizedString> _deletevalue = new(() =>
        new LocalizedString(TableGuid, 6941580996608));
    public static LocalizedString DeleteValue => _deletevalue.Value;

    private static readonly Lazy<LocalizedString> _discardedit = new(() =>
        new LocalizedString(TableGuid, 5612942929920));
    public static LocalizedString DiscardEdit => _discardedit.Value;

    private static readonly Lazy<LocalizedString> _duplicatetool = new(() =>
        new LocalizedString(TableGuid, 8280964870144));
    public static LocalizedString DuplicateTool => _duplicatetool.Value;

    /// <summary>
    /// FailedToSave and the five FailedToSave entries with suffixes below are independent entries,
    /// each with its own key, not variations derived from this one.
    /// </summary>
    private static readonly Lazy<LocalizedString> _failedtosave = new(() =>
        new LocalizedString(TableGuid, 8724948725760));
    public static LocalizedString FailedToSave => _failedtosave.Value;

    private static readonly Lazy<LocalizedString> _failedtosavefileio = new(() =>
        new LocalizedString(TableGuid, 9194152931328));
    public static LocalizedString FailedToSaveFileIO => _failedtosavefileio.Value;

    private static readonly Lazy<LocalizedString> _failedtosaveinvalidname = new(() =>
        new LocalizedString(TableGuid, 14734211952640));
    public static LocalizedString FailedToSaveInvalidName => _failedtosaveinvalidname.Value;

    private static readonly Lazy<LocalizedString> _failedtosavenotready = new(() =>
        new LocalizedString(TableGuid, 9164687945728));
    public static LocalizedString FailedToSaveNotReady => _failedtosavenotready.Value;

    private static readonly Lazy<LocalizedString> _failedtosaveunknown = new(() =>
        new LocalizedString(TableGuid, 9142516854784));
    public static LocalizedString FailedToSaveUnknown => _failedtosaveunknown.Value;

    private static readonly Lazy<LocalizedString> _failedtosaveversionmismatch = new(() =>
        new LocalizedString(TableGuid, 9230869868544));
    public static LocalizedString FailedToSaveVersionMismatch => _failedtosaveversionmismatch.Value;

    /// <summary>
    /// Only the names are sorted here, not the keys, so a new entry goes at its alphabetical place
    /// whatever its key.
    /// </summary>
    private static readonly Lazy<LocalizedString> _filenotfound = new(() =>
        new LocalizedString(TableGuid, 297424391778304));
    public static LocalizedString FileNotFound => _filenotfound.Value;

    private static readonly Lazy<LocalizedString> _geojsonreaderror = new(() =>
        new LocalizedString(TableGuid, 298170113863680));
    public static LocalizedString GeoJsonReadError => _geojsonreaderror.Value;

    private static readonly Lazy<LocalizedString> _loadsave = new(() =>
        new LocalizedString(TableGuid, 6886350401536));
    public static LocalizedString LoadSave => _loadsave.Value;

    /// <summary>
    /// Like every property here, the first read of LowBattery creates the object and later reads
    /// return that same object.
    /// </summary>
    private static readonly Lazy<LocalizedString> _lowbattery = new(() =>
        new LocalizedString(TableGuid, 7603874181120));
    public static LocalizedString LowBattery => _lowbattery.Value;

    private static readonly Lazy<LocalizedString> _missingfavoritedelete = new(() =>
        new LocalizedString(TableGuid, 5364510109696));
    public static LocalizedString MissingFavoriteDelete => _missingfavoritedelete.Value;

    private static readonly Lazy<LocalizedString> _missingfavoriteedit = new(() =>
        new LocalizedString(TableGuid, 4893762400256));
    public static LocalizedString MissingFavoriteEdit => _missingfavoriteedit.Value;

    private static readonly Lazy<LocalizedString> _overridevalue = new(() =>
        new LocalizedString(TableGuid, 6642984300544));
    public static LocalizedString OverrideValue => _overridevalue.Value;

    private static readonly Lazy<LocalizedString> _reservedsavename = new(() =>
        new LocalizedString(TableGuid, 6366328008704));
    public static LocalizedString ReservedSaveName => _reservedsavename.Value;

    private static readonly Lazy<LocalizedString> _uploadcancelled = new(() =>
        new LocalizedString(TableGuid, 298970546450432));
    public static LocalizedString UploadCancelled => _uploadcancelled.Value;

    /// <summary>
    /// Removing an entry means deleting both its backing Lazy and its property, since each property
    /// reads only its own field.
    /// </summary>
    private static readonly Lazy<LocalizedString> _uploadsuccess = new(() =>
        new LocalizedString(TableGuid, 298970672279552));
    public static LocalizedString UploadSuccess => _uploadsuccess.Value;

}
