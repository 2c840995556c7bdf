/*
 * Holds two default texts as LocalizedString objects from a single table. Each is built on its
 * first read and then shared by every caller.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Defaults
{
    private static readonly Guid TableGuid = new Guid("115c9298-c54a-1164-f9f0-26bedd7bf22d");
    #region Empty
    private static readonly Lazy<LocalizedString> _empty = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)3645427817349120L));
    public static LocalizedString Empty => _empty.Value;
    #endregion
    #region NewFavorite
    /// <summary>
    /// This entry is distinct from Locale_ContextOptions.NewFavorite, because it uses a different
    /// table and key.
    /// </summary>
    private static readonly Lazy<LocalizedString> _newfavorite = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)8765583360L));
    public static LocalizedString NewFavorite => _newfavorite.Value;
    #endregion
}
