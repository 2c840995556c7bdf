/*
 * Supplies two texts as LocalizedString objects from one table. Each is built on its first read,
 * and the same instance is returned to every caller after that.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Dynamic
{
    private static readonly Guid TableGuid = new Guid("2991f317-4428-8cf4-ea3f-7200ba3e8f30");
    #region DateTimeDelta
    private static readonly Lazy<LocalizedString> _datetimedelta = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)10896289792L));
    public static LocalizedString DateTimeDelta => _datetimedelta.Value;
    #endregion
    #region DateTimeStatic
    /// <summary>
    /// This instance is shared in the same way as DateTimeDelta, so arguments one caller sets on it
    /// apply to every other user until they are changed.
    /// </summary>
    private static readonly Lazy<LocalizedString> _datetimestatic = new(() => new LocalizedString((TableReference)TableGuid, (TableEntryReference)14419505152L));
    public static LocalizedString DateTimeStatic => _datetimestatic.Value;
    #endregion
}
