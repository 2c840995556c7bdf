/*
 * Provides one lazily built localized string from a single string table.
 */
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public static class Locale_FormatStrings
{
    private static readonly System.Guid TableGuid = new("2ad9e7ed-4f39-f4a4-da48-6867fa9c73aa");

	/// <summary>
	/// The entry is addressed by its numeric key ID, not by key name.
	/// </summary>
	private static readonly System.Lazy<LocalizedString> _underline = new(() => new LocalizedString(TableGuid, 9658970112));
	public static LocalizedString Underline => _underline.Value;
}
