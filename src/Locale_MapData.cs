/*
 * Supplies localized labels for map readouts such as position, altitude, camera height and zoom,
 * all from one string table. Each property hands out a single LocalizedString that a Lazy field
 * creates on first access and caches, so every caller shares it.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_MapData
{
    /// <summary>
    /// Every entry in this class resolves against this table, so changing the GUID redirects all of
    /// the properties below at once.
    /// </summary>
    private static readonly Guid TableGuid = new("38aaecba-e824-0264-5918-a88e5f9ad222");
    
    /// <summary>
    /// The factory runs only when Value is first read, after static initialization has set
    /// TableGuid, so the captured table reference is always filled in.
    /// </summary>
    private static readonly Lazy<LocalizedString> _altitude = new(() => new LocalizedString(TableGuid, 1230406955008L));
    public static LocalizedString Altitude => _altitude.Value;

    private static readonly Lazy<LocalizedString> _cameraheight = new(() => new LocalizedString(TableGuid, 1233393299456L));
    public static LocalizedString CameraHeight => _cameraheight.Value;

    private static readonly Lazy<LocalizedString> _cameraheightkilometers = new(() => new LocalizedString(TableGuid, 30166163664896L));
    public static LocalizedString CameraHeightKilometers => _cameraheightkilometers.Value;

    private static readonly Lazy<LocalizedString> _coordinatesystem = new(() => new LocalizedString(TableGuid, 1354495438848L));
    public static LocalizedString CoordinateSystem => _coordinatesystem.Value;

    private static readonly Lazy<LocalizedString> _latitude = new(() => new LocalizedString(TableGuid, 1222022541312L));
    public static LocalizedString Latitude => _latitude.Value;

    private static readonly Lazy<LocalizedString> _longtitude = new(() => new LocalizedString(TableGuid, 1227756154880L));
    public static LocalizedString Longtitude => _longtitude.Value;

    private static readonly Lazy<LocalizedString> _zoom = new(() => new LocalizedString(TableGuid, 1235809218560L));
    public static LocalizedString Zoom => _zoom.Value;
}
