/*
 * Exposes the seven entries of one Unity Localization string table as static LocalizedString
 * properties. Each property reads a Lazy field whose factory pairs the shared table GUID with a
 * numeric key ID, so each object is built on its first read and then reused. Callers resolve the
 * text for the active locale through the returned object.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

/// <summary>
/// This class contains references to all strings inside the <b>SymbolIdentification</b> table.
/// </summary>
public static class Locale_SymbolIdentification
{
	#region ----[ Table ]----

	/// <summary>
	/// The LocalizedString constructor converts this GUID implicitly to a TableReference. It must
	/// equal the string table collection's GUID, or every entry below looks up the wrong table.
	/// </summary>
	private static readonly Guid TableGuid = new Guid("ee280f61-957b-ca24-4b76-1c4a7b0e85d9");

	#endregion

	#region ----[ Entries ]----

	private static readonly Lazy<LocalizedString> _assumefriend = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 38046019584));
	private static readonly Lazy<LocalizedString> _friend = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 39845376000));
	private static readonly Lazy<LocalizedString> _hostile = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 44979204096));
	private static readonly Lazy<LocalizedString> _neutral = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 41539874816));
	private static readonly Lazy<LocalizedString> _pending = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 33637806080));
	private static readonly Lazy<LocalizedString> _suspectedjoker = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 43330842624));
	private static readonly Lazy<LocalizedString> _unknown = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 35864981504));

	#endregion

	#region ----[ Properties ]----

	/// <summary>
	/// Every read returns the same cached instance. Arguments or change handlers that one caller
	/// sets on it are therefore seen by all other callers.
	/// </summary>
	public static LocalizedString AssumeFriend => _assumefriend.Value;
	public static LocalizedString Friend => _friend.Value;
	public static LocalizedString Hostile => _hostile.Value;
	public static LocalizedString Neutral => _neutral.Value;
	public static LocalizedString Pending => _pending.Value;
	public static LocalizedString SuspectedJoker => _suspectedjoker.Value;
	public static LocalizedString Unknown => _unknown.Value;

	#endregion
}
