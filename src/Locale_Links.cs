/*
 * Exposes one localized string, looked up in a string table by GUID and numeric entry id, and
 * built on first use.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Links
{
    private static readonly Guid TableGuid = new("b9bfd7fb-528b-1724-184c-f3884d711767");
    
    private static readonly Lazy<LocalizedString> _usermanual = new(() => new LocalizedString(TableGuid, 16730566656L));
    public static LocalizedString UserManual => _usermanual.Value;
}
