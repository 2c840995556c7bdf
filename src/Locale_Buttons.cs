/*
 * Exposes a fixed set of button captions as LocalizedString objects from the Unity Localization
 * package, all looked up in one string table named by TableGuid. Each caption is a pair: a private
 * Lazy field whose factory builds the LocalizedString from the table GUID and a numeric entry key,
 * and a public property that returns that Lazy's value. No object is built until its property is
 * first read. After that, every caller gets the same object, so the class needs no setup call but
 * does hold shared state.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Buttons
{
    /// <summary>
    /// Every entry in this class is looked up in this one table. Changing the GUID moves all the
    /// captions here to another table at once, while the entry keys stay the same, so those keys
    /// must also exist in the new table.
    /// </summary>
    private static readonly Guid TableGuid = new Guid("e73a10ae-b9de-e6c4-0bf1-a52c105d76b6");
    #region Apply
    /// <summary>
    /// The cast to TableEntryReference selects the entry by its numeric key id, not by key name.
    /// Lazy built with this constructor runs in thread-safe execution-and-publication mode, so the
    /// factory runs at most once even when several threads read Apply for the first time together.
    /// </summary>
    private static readonly Lazy<LocalizedString> _apply = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19553503802355712L));
    /// <summary>
    /// Returns the shared instance. Anything a caller changes on it, such as arguments or handlers
    /// added to its change event, is seen by every other user of Apply. A caller that needs
    /// separate state should build its own LocalizedString from the same table and key.
    /// </summary>
    public static LocalizedString Apply => _apply.Value;
    #endregion
    #region Cancel
    private static readonly Lazy<LocalizedString> _cancel = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19553553379028992L));
    public static LocalizedString Cancel => _cancel.Value;
    #endregion
    #region Clear
    private static readonly Lazy<LocalizedString> _clear = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)60449370398011392L));
    public static LocalizedString Clear => _clear.Value;
    #endregion
    #region Create
    private static readonly Lazy<LocalizedString> _create = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)60479514969911296L));
    public static LocalizedString Create => _create.Value;
    #endregion
    #region Delete
    private static readonly Lazy<LocalizedString> _delete = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)32557989967319040L));
    public static LocalizedString Delete => _delete.Value;
    #endregion
    #region Destroy
    private static readonly Lazy<LocalizedString> _destroy = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)60455229102501888L));
    public static LocalizedString Destroy => _destroy.Value;
    #endregion
    #region Export
    private static readonly Lazy<LocalizedString> _export = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)44892363595198464L));
    public static LocalizedString Export => _export.Value;
    #endregion
    #region FollowLabel
    private static readonly Lazy<LocalizedString> _followlabel = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)27092019182272512L));
    public static LocalizedString FollowLabel => _followlabel.Value;
    #endregion
    #region Load
    private static readonly Lazy<LocalizedString> _load = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)22751794792386560L));
    public static LocalizedString Load => _load.Value;
    #endregion
    #region No
    private static readonly Lazy<LocalizedString> _no = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19204432904028160L));
    public static LocalizedString No => _no.Value;
    #endregion
    #region Off
    private static readonly Lazy<LocalizedString> _off = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19572867356225536L));
    public static LocalizedString Off => _off.Value;
    #endregion
    #region Ok
    private static readonly Lazy<LocalizedString> _ok = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19893697890021376L));
    public static LocalizedString Ok => _ok.Value;
    #endregion
    #region On
    private static readonly Lazy<LocalizedString> _on = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19572837094322176L));
    public static LocalizedString On => _on.Value;
    #endregion
    #region Override
    private static readonly Lazy<LocalizedString> _override = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)32576021238272000L));
    public static LocalizedString Override => _override.Value;
    #endregion
    #region Save
    private static readonly Lazy<LocalizedString> _save = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)22751761716105216L));
    public static LocalizedString Save => _save.Value;
    #endregion
    #region SaveAs
    private static readonly Lazy<LocalizedString> _saveas = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)45203498311626752L));
    public static LocalizedString SaveAs => _saveas.Value;
    #endregion
    #region SearchButton
    private static readonly Lazy<LocalizedString> _searchbutton = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)8049905664L));
    public static LocalizedString SearchButton => _searchbutton.Value;
    #endregion
    #region Stop
    private static readonly Lazy<LocalizedString> _stop = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)27136636846047232L));
    public static LocalizedString Stop => _stop.Value;
    #endregion
    #region Yes
    private static readonly Lazy<LocalizedString> _yes = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)19204422544097280L));
    /// <summary>
    /// To add a caption, add another Lazy field and property pair that uses the entry's key id from
    /// this table. Nothing here checks that the key exists in the table.
    /// </summary>
    public static LocalizedString Yes => _yes.Value;
    #endregion
}
