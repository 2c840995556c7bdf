/*
 * Static access to unit labels and values held in one Unity localization table. Each property
 * reads a Lazy that builds its LocalizedString from the shared table GUID and a numeric entry key
 * on first read, then returns that same instance on every later read. Properties and their backing
 * fields are kept in alphabetical order.
 */
using System;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class Locale_Units
{
    /// <summary>
    /// The entry keys below are IDs inside this table only.
    /// </summary>
    private static readonly Guid TableGuid = new Guid("ec9689bf-aeb6-b684-4821-59971dae92f6");

    private static readonly Lazy<LocalizedString> _arealabel = new(() =>
        new LocalizedString(TableGuid, 1746029522944));
    public static LocalizedString AreaLabel => _arealabel.Value;

    private static readonly Lazy<LocalizedString> _areavalue = new(() =>
        new LocalizedString(TableGuid, 1748600631296));
    public static LocalizedString AreaValue => _areavalue.Value;

    private static readonly Lazy<LocalizedString> _lengthlabel = new(() =>
        new LocalizedString(TableGuid, 22720032768));
    public static LocalizedString LengthLabel => _lengthlabel.Value;

    private static readonly Lazy<LocalizedString> _lengthvalue = new(() =>
        new LocalizedString(TableGuid, 502993006592));
    public static LocalizedString LengthValue => _lengthvalue.Value;

    private static readonly Lazy<LocalizedString> _perimeterlabel = new(() =>
        new LocalizedString(TableGuid, 1741881356288));
    public static LocalizedString PerimeterLabel => _perimeterlabel.Value;

    private static readonly Lazy<LocalizedString> _perimetervalue = new(() =>
        new LocalizedString(TableGuid, 1744280498176));
    public static LocalizedString PerimeterValue => _perimetervalue.Value;

}
