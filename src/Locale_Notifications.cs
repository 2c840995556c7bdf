/*
 * Holds localized strings for notifications, covering titles, the message body, the timestamp, and
 * texts for saved files and recording, all from one string table. Each value is created the first
 * time its property is read and is then reused.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Notifications
{
    private static readonly Guid TableGuid = new("8f115be0-cb92-59e4-8bd9-c3b09beb8727");
    
    /// <summary>
    /// Reading the property only creates the handle; the text itself is looked up from the table
    /// when the LocalizedString is resolved.
    /// </summary>
    private static readonly Lazy<LocalizedString> _genericnotificationtitle = new(() => new LocalizedString(TableGuid, 37634572799193088L));
    public static LocalizedString GenericNotificationTitle => _genericnotificationtitle.Value;

    private static readonly Lazy<LocalizedString> _notificationmessage = new(() => new LocalizedString(TableGuid, 37627821760720896L));
    public static LocalizedString NotificationMessage => _notificationmessage.Value;

    private static readonly Lazy<LocalizedString> _notificationtimestamp = new(() => new LocalizedString(TableGuid, 37627782262960128L));
    public static LocalizedString NotificationTimestamp => _notificationtimestamp.Value;

    private static readonly Lazy<LocalizedString> _notificationtitle = new(() => new LocalizedString(TableGuid, 25744075132731392L));
    public static LocalizedString NotificationTitle => _notificationtitle.Value;

    /// <summary>
    /// A key id missing from the table shows up only when the string is resolved, not when this
    /// property is read, since construction does no lookup.
    /// </summary>
    private static readonly Lazy<LocalizedString> _savedfile = new(() => new LocalizedString(TableGuid, 8142946304L));
    public static LocalizedString SavedFile => _savedfile.Value;

    private static readonly Lazy<LocalizedString> _startrecording = new(() => new LocalizedString(TableGuid, 624088181264384L));
    public static LocalizedString StartRecording => _startrecording.Value;
}
