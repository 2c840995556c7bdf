/*
 * Supplies one localized string, created on first use from a fixed table and entry.
 */
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public static class Locale_InputHints
{
    private static readonly System.Guid TableGuid = new("71265395-6d26-0124-eb01-732e4c31daf8");

	private static readonly System.Lazy<LocalizedString> _newlayername = new(() => new LocalizedString(TableGuid, 10191646720));
	/// <summary>
	/// Every read returns the same shared instance.
	/// </summary>
	public static LocalizedString NewLayerName => _newlayername.Value;
}
