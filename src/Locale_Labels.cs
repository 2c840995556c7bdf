/*
 * Gives the UI one shared, lazily created UnityEngine.Localization LocalizedString per label, and
 * every label points at an entry in one string table. Each private Lazy field pairs the table GUID
 * with a numeric entry reference. A public property with the matching name hands out that field's
 * Value. Nothing is built until a property is first read. After that, every read returns the same
 * instance, so all callers share one object per label. The class keeps no other state and needs no
 * setup call before use.
 */
using System;
using UnityEngine.Localization;

/// <summary>
/// Being static, the class has no instances. The runtime runs its type initializer before any
/// member is first used, so every Lazy field exists before any property reads it.
/// </summary>
public static class Locale_Labels
{
    /// <summary>
    /// A Guid converts implicitly to a TableReference, so every lookup names the table by its GUID
    /// rather than by its collection name. All entries below depend on this single value. If the
    /// table is replaced by one with a different GUID, every label stops resolving to it.
    /// </summary>
    private static readonly Guid TableGuid = new("b5f67c1a-6214-6e44-991b-61fc502c3706");

    /// <summary>
    /// Static initializers run in declaration order, but each lambda reads TableGuid only when its
    /// Value is first requested, after type initialization has finished. So the table reference is
    /// already set wherever the fields sit. A Lazy built with only a factory uses
    /// ExecutionAndPublication mode. If several threads read at once, the factory runs once and all
    /// of them get the same instance. If the factory throws, that exception is cached and rethrown
    /// on every later read.
    /// </summary>
    private static readonly Lazy<LocalizedString> _addurifeed     = new(() => new LocalizedString(TableGuid, 36202054931898368));
    /// <summary>
    /// The long literal converts implicitly to a TableEntryReference holding a key id, so the entry
    /// is matched by id, not by key name. Renaming a key in the table keeps the label working.
    /// Deleting and re-adding the key gives it a new id, and then this number no longer matches.
    /// </summary>
    private static readonly Lazy<LocalizedString> _affiliation    = new(() => new LocalizedString(TableGuid, 377212553457664));
    private static readonly Lazy<LocalizedString> _area           = new(() => new LocalizedString(TableGuid, 6774325309440));
    private static readonly Lazy<LocalizedString> _aspectratio    = new(() => new LocalizedString(TableGuid, 33328418149380096));
    private static readonly Lazy<LocalizedString> _assets         = new(() => new LocalizedString(TableGuid, 23619834574548992));
    private static readonly Lazy<LocalizedString> _attribution    = new(() => new LocalizedString(TableGuid, 13437853576474624));
    private static readonly Lazy<LocalizedString> _callsign       = new(() => new LocalizedString(TableGuid, 32246722314383360));
    private static readonly Lazy<LocalizedString> _cameras        = new(() => new LocalizedString(TableGuid, 34777575995400192));
    private static readonly Lazy<LocalizedString> _color          = new(() => new LocalizedString(TableGuid, 4918568087552));
    private static readonly Lazy<LocalizedString> _compass        = new(() => new LocalizedString(TableGuid, 37294614169444352));
    /// <summary>
    /// Connected and disconnected indicators are two separate entries with their own ids. Each can
    /// be translated on its own even though the names differ only by a prefix.
    /// </summary>
    private static readonly Lazy<LocalizedString> _connectedindicator = new(() => new LocalizedString(TableGuid, 38448966466547712));
    private static readonly Lazy<LocalizedString> _coordinatesystem   = new(() => new LocalizedString(TableGuid, 38088669564428288));
    private static readonly Lazy<LocalizedString> _date           = new(() => new LocalizedString(TableGuid, 25380728191070208));
    private static readonly Lazy<LocalizedString> _description    = new(() => new LocalizedString(TableGuid, 78295134208));
    private static readonly Lazy<LocalizedString> _disabled       = new(() => new LocalizedString(TableGuid, 38427272167305216));
    private static readonly Lazy<LocalizedString> _disconnectedindicator = new(() => new LocalizedString(TableGuid, 38448990726402048));
    private static readonly Lazy<LocalizedString> _down           = new(() => new LocalizedString(TableGuid, 30138946624696320));
    private static readonly Lazy<LocalizedString> _dynamiclabel   = new(() => new LocalizedString(TableGuid, 24985770003017728));
    private static readonly Lazy<LocalizedString> _east           = new(() => new LocalizedString(TableGuid, 30138948587630592));
    private static readonly Lazy<LocalizedString> _editname       = new(() => new LocalizedString(TableGuid, 3231359365173248));
    private static readonly Lazy<LocalizedString> _elevation      = new(() => new LocalizedString(TableGuid, 1771058279108608));
    private static readonly Lazy<LocalizedString> _enabled        = new(() => new LocalizedString(TableGuid, 38427092932112384));
    private static readonly Lazy<LocalizedString> _favoritepins   = new(() => new LocalizedString(TableGuid, 34777600750182400));
    private static readonly Lazy<LocalizedString> _filter         = new(() => new LocalizedString(TableGuid, 377176851542016));
    private static readonly Lazy<LocalizedString> _flowanimation  = new(() => new LocalizedString(TableGuid, 6622432784384));
    private static readonly Lazy<LocalizedString> _geographicunits = new(() => new LocalizedString(TableGuid, 38088811591950336));
    private static readonly Lazy<LocalizedString> _groupitemname  = new(() => new LocalizedString(TableGuid, 32239911620325376));
    private static readonly Lazy<LocalizedString> _groupitems     = new(() => new LocalizedString(TableGuid, 32246358458511360));
    private static readonly Lazy<LocalizedString> _heading        = new(() => new LocalizedString(TableGuid, 33328414785548288));
    private static readonly Lazy<LocalizedString> _height         = new(() => new LocalizedString(TableGuid, 341537317777408));
    private static readonly Lazy<LocalizedString> _horizontalfov  = new(() => new LocalizedString(TableGuid, 33328417390211072));
    private static readonly Lazy<LocalizedString> _invalid        = new(() => new LocalizedString(TableGuid, 23546906491236352));
    private static readonly Lazy<LocalizedString> _length         = new(() => new LocalizedString(TableGuid, 6726954840064));
    private static readonly Lazy<LocalizedString> _linewidth      = new(() => new LocalizedString(TableGuid, 6571803340800));
    private static readonly Lazy<LocalizedString> _location       = new(() => new LocalizedString(TableGuid, 718553674215424));
    private static readonly Lazy<LocalizedString> _mappins        = new(() => new LocalizedString(TableGuid, 34777587261300736));
    private static readonly Lazy<LocalizedString> _mousecursor    = new(() => new LocalizedString(TableGuid, 44928292028428288));
    private static readonly Lazy<LocalizedString> _name           = new(() => new LocalizedString(TableGuid, 377483136397312));
    private static readonly Lazy<LocalizedString> _newsave        = new(() => new LocalizedString(TableGuid, 3240197074079744));
    private static readonly Lazy<LocalizedString> _north          = new(() => new LocalizedString(TableGuid, 718696737730560));
    /// <summary>
    /// Off and On each have their own entry, so a toggle label can switch between these two shared
    /// instances without editing either one.
    /// </summary>
    private static readonly Lazy<LocalizedString> _off            = new(() => new LocalizedString(TableGuid, 42806398932234240));
    private static readonly Lazy<LocalizedString> _on             = new(() => new LocalizedString(TableGuid, 42806396033970176));
    private static readonly Lazy<LocalizedString> _opacity        = new(() => new LocalizedString(TableGuid, 5043138916352));
    private static readonly Lazy<LocalizedString> _perimeter      = new(() => new LocalizedString(TableGuid, 6806680170496));
    private static readonly Lazy<LocalizedString> _quality        = new(() => new LocalizedString(TableGuid, 718660930957312));
    private static readonly Lazy<LocalizedString> _raster         = new(() => new LocalizedString(TableGuid, 1771032580608000));
    private static readonly Lazy<LocalizedString> _rotation       = new(() => new LocalizedString(TableGuid, 718622574047232));
    private static readonly Lazy<LocalizedString> _rssmenuentry    = new(() => new LocalizedString(TableGuid, 36201997243441152));
    private static readonly Lazy<LocalizedString> _scale          = new(() => new LocalizedString(TableGuid, 4807444197376));
    private static readonly Lazy<LocalizedString> _showaffiliation = new(() => new LocalizedString(TableGuid, 377262083993600));
    private static readonly Lazy<LocalizedString> _showcamerasettings = new(() => new LocalizedString(TableGuid, 33328412344463360));
    private static readonly Lazy<LocalizedString> _showname       = new(() => new LocalizedString(TableGuid, 46011787903512576));
    private static readonly Lazy<LocalizedString> _sound          = new(() => new LocalizedString(TableGuid, 44928289348268032));
    private static readonly Lazy<LocalizedString> _south          = new(() => new LocalizedString(TableGuid, 30138941922881536));
    private static readonly Lazy<LocalizedString> _tilt           = new(() => new LocalizedString(TableGuid, 33328416266137600));
    private static readonly Lazy<LocalizedString> _type           = new(() => new LocalizedString(TableGuid, 23617233195905024));
    private static readonly Lazy<LocalizedString> _ui             = new(() => new LocalizedString(TableGuid, 44928295534866432));
    private static readonly Lazy<LocalizedString> _unitnumbering  = new(() => new LocalizedString(TableGuid, 377312478556160));
    private static readonly Lazy<LocalizedString> _unitsystem     = new(() => new LocalizedString(TableGuid, 38088814301470720));
    private static readonly Lazy<LocalizedString> _up             = new(() => new LocalizedString(TableGuid, 718780753833984));
    private static readonly Lazy<LocalizedString> _videouri       = new(() => new LocalizedString(TableGuid, 377368153747456));
    /// <summary>
    /// Adding a label takes two steps: a field here with the entry's id from the table, and a
    /// property below that reads that field's Value. A property pointing at the wrong field would
    /// silently show another label's text.
    /// </summary>
    private static readonly Lazy<LocalizedString> _west           = new(() => new LocalizedString(TableGuid, 718741511925760));

    /// <summary>
    /// Each property returns the cached instance itself, not a copy. Example: the first read of
    /// AddUriFeed runs the factory and allocates one LocalizedString, and every later read returns
    /// that same object without allocating. LocalizedString is a reference type, so changes one
    /// caller makes to it are seen by every other caller. These include setting Arguments, changing
    /// its table or entry reference, or adding StringChanged handlers. A caller that needs its own
    /// arguments has to build a separate LocalizedString from the same table and entry references.
    /// </summary>
    public static LocalizedString AddUriFeed     => _addurifeed.Value;
    public static LocalizedString Affiliation    => _affiliation.Value;
    public static LocalizedString Area           => _area.Value;
    public static LocalizedString AspectRatio    => _aspectratio.Value;
    public static LocalizedString Assets         => _assets.Value;
    public static LocalizedString Attribution    => _attribution.Value;
    public static LocalizedString CallSign       => _callsign.Value;
    public static LocalizedString Cameras        => _cameras.Value;
    public static LocalizedString Color          => _color.Value;
    public static LocalizedString Compass        => _compass.Value;
    public static LocalizedString ConnectedIndicator => _connectedindicator.Value;
    public static LocalizedString CoordinateSystem   => _coordinatesystem.Value;
    public static LocalizedString Date           => _date.Value;
    /// <summary>
    /// The entry reference here is far smaller than most of its neighbours. It is still just an id
    /// for the library to match against the table, so its size carries no meaning in this code.
    /// </summary>
    public static LocalizedString Description    => _description.Value;
    public static LocalizedString Disabled       => _disabled.Value;
    public static LocalizedString DisconnectedIndicator => _disconnectedindicator.Value;
    public static LocalizedString Down           => _down.Value;
    public static LocalizedString DynamicLabel   => _dynamiclabel.Value;
    public static LocalizedString East           => _east.Value;
    public static LocalizedString EditName       => _editname.Value;
    public static LocalizedString Elevation      => _elevation.Value;
    public static LocalizedString Enabled        => _enabled.Value;
    public static LocalizedString FavoritePins   => _favoritepins.Value;
    public static LocalizedString Filter         => _filter.Value;
    public static LocalizedString Flowanimation  => _flowanimation.Value;
    public static LocalizedString GeographicUnits => _geographicunits.Value;
    public static LocalizedString GroupItemName  => _groupitemname.Value;
    public static LocalizedString GroupItems     => _groupitems.Value;
    public static LocalizedString Heading        => _heading.Value;
    public static LocalizedString Height         => _height.Value;
    public static LocalizedString HorizontalFov  => _horizontalfov.Value;
    /// <summary>
    /// Invalid is an ordinary label entry like the others. Nothing in this class checks the
    /// entries, so a wrong id shows up only when the string is looked up at runtime, not when the
    /// property is read.
    /// </summary>
    public static LocalizedString Invalid        => _invalid.Value;
    public static LocalizedString Length         => _length.Value;
    public static LocalizedString Linewidth      => _linewidth.Value;
    public static LocalizedString Location       => _location.Value;
    public static LocalizedString MapPins        => _mappins.Value;
    public static LocalizedString MouseCursor    => _mousecursor.Value;
    public static LocalizedString Name           => _name.Value;
    public static LocalizedString NewSave        => _newsave.Value;
    public static LocalizedString North          => _north.Value;
    /// <summary>
    /// Reading a property neither loads the table nor resolves text. The localized value is
    /// produced later, when a caller asks the LocalizedString for it through GetLocalizedString,
    /// GetLocalizedStringAsync or a StringChanged subscription. Any table loading happens at that
    /// point.
    /// </summary>
    public static LocalizedString Off            => _off.Value;
    public static LocalizedString On             => _on.Value;
    public static LocalizedString Opacity        => _opacity.Value;
    public static LocalizedString Perimeter      => _perimeter.Value;
    public static LocalizedString Quality        => _quality.Value;
    public static LocalizedString Raster         => _raster.Value;
    public static LocalizedString Rotation       => _rotation.Value;
    public static LocalizedString RssMenuEntry    => _rssmenuentry.Value;
    public static LocalizedString Scale          => _scale.Value;
    public static LocalizedString ShowAffiliation => _showaffiliation.Value;
    public static LocalizedString ShowCameraSettings => _showcamerasettings.Value;
    public static LocalizedString ShowName       => _showname.Value;
    public static LocalizedString Sound          => _sound.Value;
    public static LocalizedString South          => _south.Value;
    public static LocalizedString Tilt           => _tilt.Value;
    public static LocalizedString Type           => _type.Value;
    /// <summary>
    /// Handlers attached to StringChanged on a shared instance stay attached for the life of the
    /// program unless their owner removes them. Because the instance is never released, a handler
    /// left behind by a destroyed UI element keeps firing when the locale changes.
    /// </summary>
    public static LocalizedString UI             => _ui.Value;
    public static LocalizedString UnitNumbering  => _unitnumbering.Value;
    public static LocalizedString UnitSystem     => _unitsystem.Value;
    public static LocalizedString Up             => _up.Value;
    public static LocalizedString VideoURI       => _videouri.Value;
    /// <summary>
    /// The last property follows the same pattern as the rest: one expression-bodied getter per
    /// label, with no setter. Callers can never swap the instance a label points to, only read it.
    /// </summary>
    public static LocalizedString West           => _west.Value;
}
