/*
 * Holds the twenty-six entries of the tooltip string table as lazily created LocalizedString
 * objects, each reachable through a static property. A private Lazy field per entry stores a
 * factory that pairs the table GUID with that entry's key ID. The property with the matching name
 * returns the factory's single result from the first access onward. All properties of the class
 * therefore share one instance per entry. Resolving the translated text, and reacting to locale
 * changes, are left to whoever uses the returned LocalizedString.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

/// <summary>
/// This class contains references to all strings inside the <b>TooltipText</b> table.
/// </summary>
public static class Locale_TooltipText
{
	#region ----[ Table ]----

	/// <summary>
	/// Implicitly turned into a TableReference when each entry is built. All entries below depend
	/// on it, so changing it retargets every tooltip at once.
	/// </summary>
	private static readonly Guid TableGuid = new Guid("962725b2-ba32-f194-99d0-f4b4b4fa878f");

	#endregion

	#region ----[ Entries ]----

	/// <summary>
	/// The second argument is the entry's key ID as a long, converted to a TableEntryReference. The
	/// key name is not used. Moving an entry to another table therefore needs both a new GUID and
	/// that table's ID for the entry.
	/// </summary>
	private static readonly Lazy<LocalizedString> _avatartoggle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18919275535806464));
	/// <summary>
	/// IDs in this table vary widely in size. Each is only an identity to match, and none is
	/// derived from its neighbours or from the field order.
	/// </summary>
	private static readonly Lazy<LocalizedString> _cameraswitch = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 407777615872));
	private static readonly Lazy<LocalizedString> _createnewline = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 13776140148736));
	private static readonly Lazy<LocalizedString> _createnewpoint = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 13732049625088));
	private static readonly Lazy<LocalizedString> _createnewpolygon = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 13830494134272));
	private static readonly Lazy<LocalizedString> _floodbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 7620648842571776));
	private static readonly Lazy<LocalizedString> _internetindicator = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 20155684921344));
	private static readonly Lazy<LocalizedString> _lasertoggle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17944292663296));
	private static readonly Lazy<LocalizedString> _mainsettings = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 20946638381056));
	private static readonly Lazy<LocalizedString> _mapsettings = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 12318342684672));
	private static readonly Lazy<LocalizedString> _measuringtool = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18018775113728));
	private static readonly Lazy<LocalizedString> _microphonetoggle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18083321257984));
	private static readonly Lazy<LocalizedString> _painttooltoggle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18297511780352));
	private static readonly Lazy<LocalizedString> _picturegallery = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 20339852615680));
	private static readonly Lazy<LocalizedString> _recordingbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18386405859328));
	private static readonly Lazy<LocalizedString> _rssfeedbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 29401473462493184));
	private static readonly Lazy<LocalizedString> _saveandloadbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18463572664320));
	private static readonly Lazy<LocalizedString> _scanqr = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 20501085855744));
	/// <summary>
	/// Field names are lowercase forms of the property names. They are only read by the property
	/// below, so renaming a field means renaming it there too.
	/// </summary>
	private static readonly Lazy<LocalizedString> _searchbar = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 37020401481035776));
	private static readonly Lazy<LocalizedString> _simulationbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 29352176910000128));
	private static readonly Lazy<LocalizedString> _slideshowbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18506262290432));
	private static readonly Lazy<LocalizedString> _snapshotbutton = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18579289317376));
	private static readonly Lazy<LocalizedString> _userfollowname = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 30447991627898880));
	private static readonly Lazy<LocalizedString> _usermanual = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 20578571427840));
	private static readonly Lazy<LocalizedString> _videogallery = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 20445310001152));
	/// <summary>
	/// No factory runs during type initialization. An entry whose property is never read never
	/// allocates a LocalizedString.
	/// </summary>
	private static readonly Lazy<LocalizedString> _weathertoggle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 18643852238848));

	#endregion

	#region ----[ Properties ]----

	/// <summary>
	/// Reading the property triggers the Lazy factory once. If the factory throws, Lazy in its
	/// default mode caches the exception and rethrows it on later reads instead of retrying.
	/// </summary>
	public static LocalizedString AvatarToggle => _avatartoggle.Value;
	public static LocalizedString CameraSwitch => _cameraswitch.Value;
	public static LocalizedString CreateNewLine => _createnewline.Value;
	public static LocalizedString CreateNewPoint => _createnewpoint.Value;
	public static LocalizedString CreateNewPolygon => _createnewpolygon.Value;
	public static LocalizedString FloodButton => _floodbutton.Value;
	public static LocalizedString InternetIndicator => _internetindicator.Value;
	public static LocalizedString LaserToggle => _lasertoggle.Value;
	public static LocalizedString MainSettings => _mainsettings.Value;
	public static LocalizedString MapSettings => _mapsettings.Value;
	public static LocalizedString MeasuringTool => _measuringtool.Value;
	public static LocalizedString MicrophoneToggle => _microphonetoggle.Value;
	public static LocalizedString PaintToolToggle => _painttooltoggle.Value;
	public static LocalizedString PictureGallery => _picturegallery.Value;
	public static LocalizedString RecordingButton => _recordingbutton.Value;
	public static LocalizedString RssFeedButton => _rssfeedbutton.Value;
	public static LocalizedString SaveAndLoadButton => _saveandloadbutton.Value;
	/// <summary>
	/// The property keeps the "QR" casing while its backing field is all lowercase. Only the
	/// property name is visible to callers.
	/// </summary>
	public static LocalizedString ScanQR => _scanqr.Value;
	public static LocalizedString SearchBar => _searchbar.Value;
	public static LocalizedString SimulationButton => _simulationbutton.Value;
	public static LocalizedString SlideShowButton => _slideshowbutton.Value;
	public static LocalizedString SnapshotButton => _snapshotbutton.Value;
	public static LocalizedString UserFollowName => _userfollowname.Value;
	public static LocalizedString UserManual => _usermanual.Value;
	public static LocalizedString VideoGallery => _videogallery.Value;
	/// <summary>
	/// Every property returns a shared object. A caller that changes its arguments or subscribes to
	/// its change event affects every other place showing this tooltip.
	/// </summary>
	public static LocalizedString WeatherToggle => _weathertoggle.Value;

	#endregion
}
