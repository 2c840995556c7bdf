/*
 * Exposes localized captions for error, info and warning popups, each a lazily created
 * LocalizedString shared by all readers of its property.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Popup
{
    private static readonly Guid TableGuid = new("6d8efe6f-8dae-4bc4-cb5f-aacdba211114");
    
    /// <summary>
    /// Independent of Locale_MenuTitles.Error, with a different table GUID, a different entry and a
    /// different instance.
    /// </summary>
    private static readonly Lazy<LocalizedString> _error = new(() => new LocalizedString(TableGuid, 149704900608L));
    public static LocalizedString Error => _error.Value;

    private static readonly Lazy<LocalizedString> _info = new(() => new LocalizedString(TableGuid, 41034678272L));
    public static LocalizedString Info => _info.Value;

    private static readonly Lazy<LocalizedString> _warning = new(() => new LocalizedString(TableGuid, 111553511424L));
    public static LocalizedString Warning => _warning.Value;
}
