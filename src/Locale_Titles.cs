/*
 * Maps every entry of one Unity Localization string table to a static LocalizedString property, so
 * code can name a string in the table without typing its key. Each private Lazy field holds a
 * factory that combines the table GUID with the entry's numeric key ID. The matching public
 * property forces that factory on first access and returns the cached object on every later
 * access. Lookup of the actual text for a locale happens later, inside the LocalizedString, not
 * here.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

/// <summary>
/// This class contains references to all strings inside the <b>Titles</b> table.
/// </summary>
public static class Locale_Titles
{
	#region ----[ Table ]----

	/// <summary>
	/// The GUID is shared by all twenty-four entry factories. The factories read it only when a
	/// property is first accessed, which is after static initialization has finished, so its place
	/// before the entries is not what makes it available.
	/// </summary>
	private static readonly Guid TableGuid = new Guid("d146ac81-2991-6804-88b8-a1fcd3218d14");

	#endregion

	#region ----[ Entries ]----

	/// <summary>
	/// The long argument is converted to a TableEntryReference by key ID, not by key name. It must
	/// match the ID the table stores for that entry. A typo here still compiles and only fails when
	/// the string is looked up.
	/// </summary>
	private static readonly Lazy<LocalizedString> _assets = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 19893626297446400));
	private static readonly Lazy<LocalizedString> _camera = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 52877623649906688));
	private static readonly Lazy<LocalizedString> _createline = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17687865366810624));
	private static readonly Lazy<LocalizedString> _createpoint = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17687603319279616));
	private static readonly Lazy<LocalizedString> _createpolygon = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17687915606183936));
	private static readonly Lazy<LocalizedString> _defaultlinetitle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 59375433010393088));
	private static readonly Lazy<LocalizedString> _defaultpointtitle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 59375429877248000));
	private static readonly Lazy<LocalizedString> _defaultpolygontitle = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 59375434776195072));
	private static readonly Lazy<LocalizedString> _devices = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 31853603409362944));
	private static readonly Lazy<LocalizedString> _favoritepins = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 55735610443976704));
	private static readonly Lazy<LocalizedString> _favorites = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 16611082185871360));
	private static readonly Lazy<LocalizedString> _group = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 41941089065615360));
	private static readonly Lazy<LocalizedString> _labels = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17310859370303488));
	private static readonly Lazy<LocalizedString> _layer = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17735704532881408));
	/// <summary>
	/// The Layer and Layers entries sit on separate keys with different IDs. Swapping the two
	/// numbers would silently swap which text each property shows.
	/// </summary>
	private static readonly Lazy<LocalizedString> _layers = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 54942224384));
	private static readonly Lazy<LocalizedString> _mapillary = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17310807897804800));
	private static readonly Lazy<LocalizedString> _mappins = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 55735673681498112));
	private static readonly Lazy<LocalizedString> _myplaces = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 16611126800683008));
	private static readonly Lazy<LocalizedString> _name = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17724628957270016));
	private static readonly Lazy<LocalizedString> _newfavoritehint = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 32557226503327744));
	/// <summary>
	/// This ID is much shorter than most of its neighbours, but only equality with the table's
	/// stored ID matters, not its size or format.
	/// </summary>
	private static readonly Lazy<LocalizedString> _places = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 11946414080));
	private static readonly Lazy<LocalizedString> _search = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 1059884104667136));
	private static readonly Lazy<LocalizedString> _tilesets = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 17288850124967936));
	private static readonly Lazy<LocalizedString> _visuals = new Lazy<LocalizedString>(() => new LocalizedString(TableGuid, 54283031923056640));

	#endregion

	#region ----[ Properties ]----

	/// <summary>
	/// Lazy&lt;T&gt; with the default constructor builds the value under a lock, so concurrent
	/// first reads from several threads still share one LocalizedString. Holding on to the returned
	/// reference is equivalent to reading the property again.
	/// </summary>
	public static LocalizedString Assets => _assets.Value;
	public static LocalizedString Camera => _camera.Value;
	public static LocalizedString CreateLine => _createline.Value;
	public static LocalizedString CreatePoint => _createpoint.Value;
	public static LocalizedString CreatePolygon => _createpolygon.Value;
	public static LocalizedString DefaultLineTitle => _defaultlinetitle.Value;
	public static LocalizedString DefaultPointTitle => _defaultpointtitle.Value;
	public static LocalizedString DefaultPolygonTitle => _defaultpolygontitle.Value;
	public static LocalizedString Devices => _devices.Value;
	public static LocalizedString FavoritePins => _favoritepins.Value;
	public static LocalizedString Favorites => _favorites.Value;
	public static LocalizedString Group => _group.Value;
	public static LocalizedString Labels => _labels.Value;
	public static LocalizedString Layer => _layer.Value;
	public static LocalizedString Layers => _layers.Value;
	public static LocalizedString Mapillary => _mapillary.Value;
	public static LocalizedString MapPins => _mappins.Value;
	public static LocalizedString MyPlaces => _myplaces.Value;
	/// <summary>
	/// The property named Name is a static member of this class. Inside a type that has its own
	/// Name member, it needs the Locale_Titles prefix to avoid ambiguity.
	/// </summary>
	public static LocalizedString Name => _name.Value;
	public static LocalizedString NewFavoriteHint => _newfavoritehint.Value;
	public static LocalizedString Places => _places.Value;
	public static LocalizedString Search => _search.Value;
	public static LocalizedString Tilesets => _tilesets.Value;
	/// <summary>
	/// Adding an entry takes both a Lazy field with the table's key ID and a matching property. A
	/// field without a property is never read.
	/// </summary>
	public static LocalizedString Visuals => _visuals.Value;

	#endregion
}
