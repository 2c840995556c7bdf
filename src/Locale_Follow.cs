/*
 * Exposes one localized string, looked up by string table GUID and numeric entry key.
 */
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public static class Locale_Follow
{
    private static readonly System.Guid TableGuid = new("393be65e-4fda-3244-09e2-0e849cf9f228");

	/// <summary>
	/// Built once on first read, then reused by every later access.
	/// </summary>
	private static readonly System.Lazy<LocalizedString> _following = new(() => new LocalizedString(TableGuid, 32352468992));
	public static LocalizedString Following => _following.Value;
}
