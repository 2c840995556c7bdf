/*
 * Gives localized names for four quality levels, low through ultra, each read from one string
 * table through a cached LocalizedString created on first access.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Quality
{
    private static readonly Guid TableGuid = new("58c1de48-01e9-1934-6817-95b4c7bab8dd");
    
    /// <summary>
    /// Members are declared alphabetically, not in quality order; lookups go by key id, so
    /// declaration order has no effect on which text is shown.
    /// </summary>
    private static readonly Lazy<LocalizedString> _high = new(() => new LocalizedString(TableGuid, 34275340288L));
    public static LocalizedString High => _high.Value;

    private static readonly Lazy<LocalizedString> _low = new(() => new LocalizedString(TableGuid, 30802456576L));
    public static LocalizedString Low => _low.Value;

    private static readonly Lazy<LocalizedString> _medium = new(() => new LocalizedString(TableGuid, 32517926912L));
    public static LocalizedString Medium => _medium.Value;

    private static readonly Lazy<LocalizedString> _ultra = new(() => new LocalizedString(TableGuid, 36380880896L));
    public static LocalizedString Ultra => _ultra.Value;
}
